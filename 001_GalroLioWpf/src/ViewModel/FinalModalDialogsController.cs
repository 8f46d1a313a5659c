using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// Dialogs shown when a session ends (such as the connection rating), one per id: in the owner's modal
    /// controls while the owner window is shown, else in a dialog window. CloseAll cancels those still open.
    /// </summary>
    public class FinalModalDialogsController
    {
        private readonly Dictionary<string, DialogWindowVM> _dialogs = new Dictionary<string, DialogWindowVM>();

        public void Show(Window owner, IModalControls modalHolder, string dialogId, UserControl control)
        {
            Close(dialogId);
            if (control.DataContext is DialogWindowVM vm)
            {
                _dialogs[dialogId] = vm;
                vm.Closed += (s, e) =>
                {
                    if (_dialogs.TryGetValue(dialogId, out var current) && current == vm)
                        _dialogs.Remove(dialogId);
                };
            }
            if (modalHolder != null && owner != null && owner.IsVisible)
                modalHolder.ModalControls.Show(new ModalControlItem { UserControl = control });
            else
                new BaseDialog { UserControl = control }.Show();
        }

        public void CloseAll()
        {
            foreach (var id in _dialogs.Keys.ToList())
                Close(id);
        }

        private void Close(string dialogId)
        {
            if (_dialogs.TryGetValue(dialogId, out var vm))
            {
                _dialogs.Remove(dialogId);
                vm.CancelButtonCommand?.Execute(null);
            }
        }
    }
}
