using GalroLio.Common;
using GalroLio.Server;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared;

namespace GalroLio.Wpf.ViewModel.InConnection
{
    /// <summary>
    /// Asks the user whether a client may connect: with full control or view only, the entire
    /// screen or one window, or refused with a message. Unanswered, it refuses after
    /// AutoClosePeriodSeconds.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class InConnectionConfirmationVM : SelectApplicationControlVM
    {
        private bool _isFullControl;

        public int AutoClosePeriodSeconds { get; set; }

        public bool IsFullControl
        {
            get => _isFullControl;
            set
            {
                _isFullControl = value;
                OnPropertyChanged(nameof(IsFullControl));
            }
        }

        public bool PinMode { get; private set; }
        public bool ShutdownAppOnDisconnect { get; set; }
        public EnterRefusalMessageVM EnterRefusalMessage { get; } = new EnterRefusalMessageVM();

        public override string Title => Resources.strIncomingConnectionFrom + " " + IncomingConnection?.DisplayComputerName();
        public override string OkButtonText => Resources.btnConfirm_Text;
        public override string CancelButtonText => Resources.btnDecline_Text;

        public override void Setup(IncomingConnection incomingConnection, bool pinMode, ConnectionControlVM owner, bool otherConnectionsExist,
            WindowInfoBase selectedWindow = null)
        {
            base.Setup(incomingConnection, pinMode, owner, otherConnectionsExist, selectedWindow);
            PinMode = pinMode;
            IsFullControl = RaConfig.Instance.ServerConfig.DefaultClientControlEnabled;
            OnPropertyChanged(nameof(Title));
        }

        protected override int AutoCompleteMs => AutoClosePeriodSeconds * 1000;

        protected override void AutoComplete() => CloseDialog(false);

        /// <summary>
        /// The client went away before the answer: the dialog closes as refused.
        /// </summary>
        public void AbortCommand(bool pinMode) => WpfHelper.InvokeMethod(() => CloseDialog(false));
    }
}
