/*
 * Declares one method, ClearCastToolTip, for controls that support this tooltip.
 */
namespace GalroLio.Wpf.Controls
{
    [System.Reflection.Obfuscation]
    public interface IToolTipSupported
    {
        void ClearCastToolTip();
    }
}
