/*
 * Lists activation kinds with fixed numbers 0 to 3, so stored or compared integers keep their
 * meaning.
 */
namespace GalroLio.Wpf.ViewModel.Activation
{
    public enum ActivationTypeEnum
    {
        Free = 0,
        Trial = 1,
        Pro = 2,
        RestoreOnly = 3
    }
}
