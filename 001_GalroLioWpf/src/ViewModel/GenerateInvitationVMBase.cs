/*
 * A base view model for a dialog that asks a core server for invitation links and shows the
 * result. The user picks a direction, a lifetime value and unit, and an optional scheduled start.
 * GenerateInvitationLink turns these into a lifetime request and passes it to the server.
 * SetClient must run before any generate or cancel command, because those commands use _coreServer
 * when they run. Any parameter change clears the shown link and sets GenerateParametersActual to
 * false. A one-second DispatcherTimer refreshes the StartIn countdown while the scheduled start
 * lies in the future.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Threading;

using TorbeRo.Shared.WPF;

using GalroLio.Server;
using GalroLio.Common;
using GalroLio.Wpf.ViewModel.Options;
using GalroLio.Wpf.Utils;
using GalroLio.Wpf.Properties;
using GalroLio.WinApi;

namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public class GenerateInvitationVMBase : DialogWindowVM
    {
        /// <summary>
        /// Raised with the Invitation as sender, but only when a non-null Invitation is assigned.
        /// The null assignment made at the start of each generation stays silent.
        /// </summary>
        protected EventHandler LinkGenerated;

        private Invitation _invitation;
        /// <summary>
        /// Starts true, so a freshly opened dialog counts its parameters as matching the link. A
        /// parameter change sets it false, and starting a generation sets it back to true.
        /// </summary>
        private bool _generateParametersActual = true;

        public Invitation Invitation
        {
            get { return _invitation; }
            set
            {
                // Raises no PropertyChanged; only LinkGenerated signals the new value.
                _invitation = value;
                if (value != null)
                {
                    LinkGenerated?.Invoke(_invitation, EventArgs.Empty);
                }
            }
        }

        private string _invitationLink;
        public string InvitationLink
        {
            get { return _invitationLink; }
            set { _invitationLink = value; OnPropertyChanged("InvitationLink"); }
        }

        private bool _isSchedule;
        public bool IsSchedule
        {
            get { return _isSchedule; }
            set { _isSchedule = value; OnPropertyChanged("IsSchedule"); }
        }

        public bool GenerateParametersActual
        {
            get { return _generateParametersActual; }
            set { _generateParametersActual = value; OnPropertyChanged("GenerateParametersActual"); }
        }

        private InvitationDirection _invitationDirection;
        public bool IsDirect
        {
            get { return _invitationDirection == InvitationDirection.Direct; }
            // The assigned value is not read: any set selects Direct. The direction only changes,
            // marking parameters stale and clearing the link, when it differs. Both notifications
            // fire either way so the paired IsInverted binding refreshes too.
            set
            {
                if (_invitationDirection != InvitationDirection.Direct)
                {
                    _invitationDirection = InvitationDirection.Direct;
                    GenerateParametersActual = false;
                    InvitationLink = string.Empty;
                }
                OnPropertyChanged("IsDirect");
                OnPropertyChanged("IsInverted");                
            }
        }

        public bool IsInverted
        {
            get { return _invitationDirection == InvitationDirection.Inverted; }
            // Mirrors IsDirect: any set selects Inverted, with the same stale-marking only on an
            // actual change.
            set
            {
                if (_invitationDirection != InvitationDirection.Inverted)
                {
                    _invitationDirection = InvitationDirection.Inverted;
                    GenerateParametersActual = false;
                    InvitationLink = string.Empty;
                }
                OnPropertyChanged("IsDirect");
                OnPropertyChanged("IsInverted");
            }
        }

        public int LifetimeIntValue
        {
            // A failed parse gives 0, so "" or "abc" yields 0 and "15" yields 15.
            get { int val; int.TryParse(LifetimeStringValue, out val); return val; }
        }
        [Required(AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "strInvitationLifetimeMustBeSpecified")]
        public string LifetimeStringValue
        {
            get { return _lifetimeStringValue; }
            // The first assignment, while the field is still null, does not mark parameters stale;
            // later differing values do. The link is cleared on every set, even when the value is
            // unchanged.
            set
            {
                if (_lifetimeStringValue != null && !_lifetimeStringValue.Equals(value))
                {
                    GenerateParametersActual = false;
                }
                _lifetimeStringValue = value;
                OnPropertyChanged("LifetimeStringValue");
                InvitationLink = string.Empty;
            }
        }

        private LifeTimeItem _lifeTimeItem;
        private string _lifetimeStringValue;
        public LifeTimeItem LifeTimeItem
        {
            get { return _lifeTimeItem; }
            // Only a change of TimeUnit between two non-null items marks parameters stale; setting
            // from or to null does not. The link is cleared on every set.
            set
            {
                if (_lifeTimeItem != null && value != null && _lifeTimeItem.TimeUnit != value.TimeUnit)
                {
                    GenerateParametersActual = false;
                }
                _lifeTimeItem = value;
                OnPropertyChanged("LifeTimeItem");
                InvitationLink = string.Empty;
            }
        }
        
        private DateTime? _startDateTime;

        public DateTime? StartDateTime
        {
            get { return _startDateTime; }
            // After storing the value it syncs the time-of-day into StartTimeSpan, then refreshes
            // StartIn and starts or stops the countdown timer.
            set { _startDateTime = value; OnPropertyChanged("StartDateTime"); SetStartTimeSpan = _startDateTime; UpdateStartIn(); TimerStartInUpdate(); }
        }

        DateTime? SetStartTimeSpan
        {
            set
            {
                // A value whose time is midnight keeps an already chosen non-zero time. For
                // example, with 14:30 chosen and a new date at 00:00, StartDateTime is set again
                // to that date at 14:30. Other values copy their time of day into StartTimeSpan.
                // The recursion ends because the re-entered call finds StartTimeSpan already equal
                // to the new time of day.
                if (value != null && StartTimeSpan != (value.Value).TimeOfDay)
                {
                    if (value.Value.TimeOfDay == TimeSpan.Zero && _startTimeSpan != TimeSpan.Zero)
                    { StartDateTime = value.Value.Date.Add(_startTimeSpan); }
                    else
                    { StartTimeSpan = value.Value.TimeOfDay; }
                }
            }
        }
        TimeSpan _startTimeSpan = TimeSpan.Zero;

        public TimeSpan StartTimeSpan
        {
            get { return _startTimeSpan; }
            // Rebuilds StartDateTime from its date plus the new time, which re-enters the
            // StartDateTime setter. That setter stops at the equality check in SetStartTimeSpan.
            set
            {
                _startTimeSpan = value;
                OnPropertyChanged("StartTimeSpan");
                if (_startDateTime != null)
                { StartDateTime = _startDateTime.Value.Date.Add(_startTimeSpan); }
            }
        }
        /// <summary>
        /// Returns an empty interval when not scheduled or when no start is set. Otherwise it uses
        /// minutes from now, truncated toward zero: 90.7 becomes 90, and a past start gives a
        /// negative count.
        /// </summary>
        TimeInterval GetStartInterval()
        {
            var value = new TimeInterval();
            if (!IsSchedule)
                return value;

            if (StartDateTime != null)
            {
                value.Value = (int)(StartDateTime.Value.Subtract(DateTime.Now).TotalMinutes);
                value.Optimize();
            }
            return value;
        }

        private void UpdateStartIn()
        {
            OnPropertyChanged("StartIn");
        }
        /// <summary>
        /// Formats as days, the localized days word, then hh:mm. A start 1 day, 2 hours and 5
        /// minutes ahead gives "1 &lt;days&gt; 02:05". A past start gives an empty string while no
        /// timer exists, otherwise a zero span.
        /// </summary>
        public string StartIn
        {
            get
            {
                if (StartDateTime.HasValue == false)
                    return string.Empty;

                var timeInMeeting = StartDateTime.Value.Subtract(DateTime.Now);
                if (StartDateTime.Value < DateTime.Now)
                {
                    if (_timerStartIn == null)
                        return string.Empty;
                    timeInMeeting = new TimeSpan(0);
                }
                return $"{timeInMeeting.Days} {Resources.strDays} {timeInMeeting:hh\\:mm}";
            }
        }
        /// <summary>
        /// True only when a start is set and still lies in the future.
        /// </summary>
        bool StartInIsValid
        {
            get
            {
                if (StartDateTime.HasValue == false)
                    return false;

                if (StartDateTime.Value < DateTime.Now)
                    return false;
                return true;
            }
        }

        DispatcherTimer _timerStartIn;
        /// <summary>
        /// Creates the one-second timer on first use, then starts it for a future start and stops
        /// it otherwise. Each tick calls back here, so the timer stops itself once the start time
        /// passes.
        /// </summary>
        void TimerStartInUpdate()
        {
            if (_timerStartIn == null)
            {
                _timerStartIn = new DispatcherTimer();
                _timerStartIn.Tick += TimerStartIn_Tick;
                _timerStartIn.Interval = new TimeSpan(0, 0, 0, 1);
            }
            if (StartInIsValid && _timerStartIn.IsEnabled == false)
            {
                _timerStartIn.Start();
            }
            else if (StartInIsValid == false && _timerStartIn.IsEnabled)
            {
                _timerStartIn.Stop();
            }
        }
        public CustomCommand GenerateInvitationLinkCommand { get; private set; }
        public CustomCommand CopyToClipboardCommand { get; private set; }
        public CustomCommand CopyToClipboardIDCommand { get; private set; }
        public CustomCommand ResultScheduleMeetingCommand { get; set; }
        public CustomCommand ResultMeetingCommand { get; set; }
        public CustomCommand CreateNewMeetingCommand { get; set; }
        public CustomCommand CancelMeetingCommand { get; set; }

        private readonly InvitationType _type;
        private readonly string _dialogTitle;
        public override string Title => _dialogTitle;

        public override Visibility BottomPanelVisibility => Visibility.Visible;
        public override Visibility CancelButtonVisibility => Visibility.Visible;
        public override string CancelButtonText => Resources.btnClose_Text;

        private ICoreServerControl _coreServer;
        /// <summary>
        /// A perpetual meeting has no direction. Other types take Inverted when the server config
        /// prevents incoming connections, and Direct otherwise.
        /// </summary>
        public GenerateInvitationVMBase(InvitationType type, string dialogTitle)
        {

            _type = type;
            if (_type == InvitationType.MeetingPerpetual)
            {
                _invitationDirection = InvitationDirection.NotApplicable;
            }
            else
            {
                _invitationDirection = RaConfig.Instance.ServerConfig.PreventIncomingConnection ? InvitationDirection.Inverted : InvitationDirection.Direct;
            }
            _dialogTitle = dialogTitle;
            ControlMargin = new Thickness(0);
            CancelButtonCommand = new CustomCommand((parameter) => OnClosed());
            GenerateInvitationLinkCommand = new CustomCommand(parameter => GenerateInvitationLink(_invitationDirection));
            CopyToClipboardCommand = new CustomCommand(parameter => WinApiClipboard.SetText(InvitationLink));
            // Copies only a non-empty ID extracted from the current link.
            CopyToClipboardIDCommand = new CustomCommand(parameter =>
                                                          {
                                                              var id = Invitation.ExtractIdFromLink(InvitationLink);
                                                              if (!string.IsNullOrEmpty(id))
                                                              {
                                                                  WinApiClipboard.SetText(id);
                                                              }
                                                          });
            CreateNewMeetingCommand = new CustomCommand(parameter => GenerateMeetingLink());
            // Does nothing when no Invitation is held.
            CancelMeetingCommand = new CustomCommand(parameter =>
                                                     {
                                                         if (Invitation == null)
                                                             return;
                                                         _coreServer.DeleteInvitation(Invitation);
                                                     });

            // Creates the timer up front. It stays stopped because no start time is set yet.
            TimerStartInUpdate();

        }
        private void TimerStartIn_Tick(object sender, EventArgs e)
        {
            UpdateStartIn();
            TimerStartInUpdate();
        }

        /// <summary>
        /// Normal invitations are requested as soon as the server is attached, using the initial
        /// direction. Other types wait for a command.
        /// </summary>
        public void SetClient(ICoreServerControl coreServer)
        {
            _coreServer = coreServer;

            if (_type == InvitationType.Normal)
                GenerateInvitationLink(_invitationDirection);
        }
        void GenerateInvitationLink(InvitationDirection direction)
        {
            GenerateInvitationLink(InvitationType.Normal, direction);
        }
        void GenerateMeetingLink()
        {
            GenerateInvitationLink(InvitationType.MeetingPerpetual, InvitationDirection.NotApplicable);
        }
        /// <summary>
        /// LifeTimeItem must be set here; a null item throws when its TimeUnit is read. The steps
        /// run in a set order: mark parameters actual, clear Invitation without raising
        /// LinkGenerated, and show the "..." placeholder. Only then is the server request sent.
        /// </summary>
        void GenerateInvitationLink(InvitationType invitationType, InvitationDirection direction)
        {
            var lifetime = new RaInvitationLifetime()
                           {
                                StartInterval = GetStartInterval(),
                                LifetimeInterval = { Value = LifetimeIntValue, Units = LifeTimeItem.TimeUnit }
                            };
            GenerateParametersActual = true;
            Invitation = null;
            InvitationLink = "...";
            _coreServer.GenerateInvitation(invitationType, direction, lifetime);
        }

        /// <summary>
        /// Lets derived dialogs remove a given invitation through the attached server.
        /// </summary>
        protected void DeleteInvitation(Invitation invitation)
        {
            _coreServer.DeleteInvitation(invitation);
        }

        /// <summary>
        /// Logs the message first, then shows it in an OK-only error box captioned with the dialog
        /// title.
        /// </summary>
        public void ShowErrorMessage(string message)
        {
            Logger.Error("GenerateInvitationVM.ShowErrorMessage: " + message);
            ShowMessageBox(new MessageBoxParameters
                           {
                               MessageText = message,
                               Caption = Title,
                               MessageBoxButton = MessageBoxButton.OK,
                               MessageBoxImage = MessageBoxImage.Error
                           });
        }
    }
}
