/*
 * Observable collection of AlienConnectionInfoVM items that can take a whole batch with a single
 * change notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;


namespace GalroLio.Wpf.ViewModel;

[Obfuscation(Feature = "renaming", Exclude = true)]
public class AlienConnectionInfoVMCollection : ObservableCollection<AlienConnectionInfoVM> {
    public void AddRange(IEnumerable<AlienConnectionInfoVM> items) {
        foreach (AlienConnectionInfoVM item in items) {
            Items.Add(item);
        }

        // Adding through Items raises no per-item events, so this one Reset makes bound views
        // reload the whole list once.
        OnCollectionChanged(new(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
    }
}
