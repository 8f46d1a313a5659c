using System.ComponentModel;
using System.Windows;
using GalroLio.Wpf.Properties;

namespace GalroLio.Wpf.ViewModel.InConnection
{
    /// <summary>
    /// The window (or meeting panel) that lists this machine's incoming connections while there are
    /// any; the user can't close it, the main window closes it when the last connection ends.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class IncomingConnectionWindowVM : DialogWindowVM
    {
        private ConnectionControlVM _connectionControlVM;
        private bool _isChatVisible;

        public override string Title => Resources.strIncomingConnections;
        public override ResizeMode ResizeMode => ResizeMode.NoResize;

        public ConnectionControlVM ConnectionControlVM
        {
            get => _connectionControlVM;
            set
            {
                _connectionControlVM = value;
                OnPropertyChanged(nameof(ConnectionControlVM));
            }
        }

        public bool CloseEnabled { get; set; }

        public bool IsChatVisible
        {
            get => _isChatVisible;
            set
            {
                _isChatVisible = value;
                OnPropertyChanged(nameof(IsChatVisible));
            }
        }

        /// <summary>
        /// The list of connections changed: the view reads it again from the main window's VM.
        /// </summary>
        public void OnRefreshIncomingConnections() => OnPropertyChanged(nameof(ConnectionControlVM));

        public void ShowChatInMeetingContext() => IsChatVisible = true;

        public void SetClientControlEnabled(IncomingConnectionInfoVM connection) => connection?.SetClientControlEnabled(true);

        public override void Closing(object sender, CancelEventArgs e)
        {
            if (!CloseEnabled)
            {
                e.Cancel = true;
                return;
            }
            base.Closing(sender, e);
        }
    }
}
