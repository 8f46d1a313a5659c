/*
 * Holds a dependent property name, a target value and the dependent property's value, all as
 * settable members.
 */
namespace GalroLio.Wpf.ViewModel.Attributes
{
    interface IDependAttribute
    {
        string DependentProperty { get; set; }
        object TargetValue { get; set; }

        object DependPropertyValue { get; set; }
    }
}
