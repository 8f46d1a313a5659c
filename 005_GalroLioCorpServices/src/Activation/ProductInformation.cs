/*
 * Data shape for the product details the licensing API returns. Deserialize builds one from JSON
 * text, and GetProductInfo is a shortcut to ProductInfoClient.
 */
using System;

namespace GalroLio.CorpServices.Activation
{
    [Serializable]
    [System.Reflection.Obfuscation]
    public class ProductInformation
    {

        public Guid productID { get; set; }
        public string alias { get; set; }
        public string name { get; set; }

        public string releaseDescription { get; set; }

        public string releaseDate { get; set; }

        public string lastVersion { get; set; }

        public string productPurchaseUrl { get; set; }
        public string maintenancePurchaseUrl { get; set; }
        public string downloadUrl { get; set; }


        public static ProductInformation Deserialize(string source)
        {
            return CommonHelpers.CommonJson<ProductInformation>.Deserialize(source, null, true);
        }

        /// <summary>
        /// Hands the work entirely to ProductInfoClient, so it also returns null when the request
        /// fails.
        /// </summary>
        public static ProductInformation GetProductInfo(ProductInfoParameters parameters)
        {
            return ProductInfoClient.GetProductInfo(parameters);
        }

    }
}
