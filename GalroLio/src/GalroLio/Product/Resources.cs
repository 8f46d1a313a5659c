using System;

namespace GalroLio.Product
{
    /// <summary>
    /// The product's texts that every part shows.
    /// </summary>
    public static class Resources
    {
        public static string CopyrightText => $"Copyright © {DateTime.Now.Year} {Common.RaConfigStatic.ProductDisplayName}. All rights reserved.";
    }
}
