/*
 * Window capture option bits combined with OR. Default is zero and sets none of them.
 */
using System;

namespace GalroLio.MacOsApi.CoreGraphics
{
    [Flags]
    public enum CGWindowImageOption : uint
    {
        Default = 0, 
        BoundsIgnoreFraming = 1 << 0, 
        ShouldBeOpaque = 1 << 1, 
        OnlyShadows = 1 << 2, 
        BestResolution = 1 << 3, 
        NominalResolution = 1 << 4
    }
}
