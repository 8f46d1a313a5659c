/*
 * Observable list of activation-type items that notifies bound views of changes.
 */
using System.Collections.ObjectModel;

namespace GalroLio.Wpf.ViewModel.Activation
{
    public class ActivationTypeCollectionVM : ObservableCollection<ActivationTypeVM>
    {
    }
}
