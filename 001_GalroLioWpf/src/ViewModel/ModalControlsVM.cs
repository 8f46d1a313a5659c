using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// A control to show over its owner's main control.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class ModalControlItem
    {
        public UserControl UserControl { get; set; }
    }

    /// <summary>
    /// The controls a dialog shows over its main control, the last one on top (views show
    /// Items through ModalControl). While any is shown the main control is disabled. A control's
    /// DialogWindowVM gets this dialog as OwnerWindowVM and leaves the list when it closes. With
    /// IsShowAsDialog each control gets its own modal BaseDialog instead.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class ModalControlsVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised before a control is shown.
        /// </summary>
        public event EventHandler BeforeShow;

        public DialogWindowVM DialogWindowVM { get; set; }

        public bool IsShowAsDialog { get; set; }

        public ObservableCollection<ModalControlItem> Items { get; } = new ObservableCollection<ModalControlItem>();

        public int Count => Items.Count;

        private bool _isMainControlEnabled = true;

        /// <summary>
        /// False while a control is shown, or while the owner disables its main control itself.
        /// </summary>
        public bool IsMainControlEnabled
        {
            get => _isMainControlEnabled && Items.Count == 0;
            set
            {
                _isMainControlEnabled = value;
                Changed();
            }
        }

        public ModalControlItem Current => Items.LastOrDefault();

        public void Show(ModalControlItem item)
        {
            BeforeShow?.Invoke(this, EventArgs.Empty);
            var vm = item.UserControl?.DataContext as DialogWindowVM;
            if (IsShowAsDialog || vm == null)
            {
                var dialog = new BaseDialog { UserControl = item.UserControl };
                var owner = DialogWindowVM?.OwnerWindow;
                if (owner != null && owner.IsLoaded)
                    dialog.Owner = owner;
                dialog.ShowDialog();
                return;
            }

            vm.OwnerWindowVM = DialogWindowVM;
            vm.OwnerWindow = DialogWindowVM?.OwnerWindow;
            vm.Closed += (s, e) =>
            {
                Items.Remove(item);
                Changed();
            };
            Items.Add(item);
            Changed();
        }

        private void Changed()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsMainControlEnabled)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Current)));
        }
    }
}
