using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// The dialogs shown when a session ends (its rating): one per id, closed together when the app
    /// closes or a new session starts.
    /// </summary>
    public class FinalModalDialogsController
    {
        private readonly Dictionary<string, BaseDialog> _dialogs = new Dictionary<string, BaseDialog>();

        public void Show(Window owner, DialogWindowVM ownerVm, string dialogId, UserControl control)
        {
            Close(dialogId);
            var dialog = new BaseDialog { Owner = owner ?? ownerVm?.OwnerWindow, UserControl = control };
            dialog.Closed += (sender, e) =>
            {
                if (_dialogs.TryGetValue(dialogId, out var shown) && shown == dialog)
                    _dialogs.Remove(dialogId);
            };
            _dialogs[dialogId] = dialog;
            dialog.Show();
        }

        public void CloseAll()
        {
            foreach (var id in new List<string>(_dialogs.Keys))
                Close(id);
        }

        private void Close(string dialogId)
        {
            if (_dialogs.Remove(dialogId, out var dialog) && dialog.IsLoaded)
                dialog.Close();
        }
    }
}
