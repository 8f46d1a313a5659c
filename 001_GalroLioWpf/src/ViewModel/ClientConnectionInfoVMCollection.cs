/*
 * Observable collection that can append many items at once, raising one change notification for
 * the whole batch rather than one per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;

namespace GalroLio.Wpf.ViewModel
{
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class ClientConnectionInfoVMCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Items.Add(item);
            }

            // Reset tells bound views to reread the whole list.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
