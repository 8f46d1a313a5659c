using System.Collections.ObjectModel;
using GalroLio.Server;
using GalroLio.Wpf.Dialogs;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// Notices that come from outside (the managed system, through the engine): kept in a list and
    /// shown as a notification.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class ExternalNotificationsVM
    {
        public ObservableCollection<ExternalNotification> Notifications { get; } = new ObservableCollection<ExternalNotification>();

        public void OnNotification(ExternalNotification notification)
        {
            if (notification == null)
                return;
            WpfHelper.InvokeMethod(() =>
            {
                Notifications.Add(notification);
                NotificationWindow.ShowSimpleNotification(NotificationWindowPriority.Normal, null,
                    string.IsNullOrEmpty(notification.Type) ? Resources.strExternalNotificationsCaption : notification.Type, notification.Text);
            });
        }
    }
}
