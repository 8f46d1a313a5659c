/*
 * Provides one shared OptionsVM that, on first access, builds fixed lists of choices for option
 * pages. The lists cover access level, sound mute, reserved key combination handling,
 * unattended-access disconnect modes, log levels, lifetime units and join-session modes. Each list
 * is an ObservableCollection of small items pairing display text with the value it stands for, and
 * most items return that text from ToString. The lists are created once in the private constructor
 * and never rebuilt, so their texts are the resource strings as read at that moment.
 */
namespace GalroLio.Wpf.ViewModel
{
    using Common;
    using Log;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using Res = Properties.Resources;

    [Obfuscation(Feature = "renaming")]
    public class OptionsVM : DialogWindowVM
    {
        private static OptionsVM _instance;

        /// <summary>
        /// Created on first read; every later read returns the same object.
        /// </summary>
        public static OptionsVM Instance => _instance ?? (_instance = new OptionsVM());

        /// <summary>
        /// Item order in each list follows the order in which items are added here. Full control
        /// and unmuted come first with true flags, followed by view only and muted with false
        /// flags.
        /// </summary>
        private OptionsVM()
        {
            // Initialize AccessLevelsCollection collection
            AccessLevelsCollection = new AccessLevelsCollection { new AccessLevelItem(Res.strFullControl, "editButtonPicture", true), new AccessLevelItem(Res.strViewOnly, "viewOnlyModePicture", false) };
            // The third argument is the sound-enabled flag, so Unmuted maps to true and Muted to
            // false. The second argument is a resource key looked up only when Image is read.
            SoundMuteCollection = new SoundMuteCollection { new SoundMuteItem(Res.strUnmuted, "voicePicture", true), new SoundMuteItem(Res.strMuted, "noVoicePicture", false) };
            // Three modes, each labelled by ApplyReservedKeyCombinationsModes.GetDsc when its item
            // is built.
            ApplyRkcModesCollection = new ApplyRkcModesCollection
            {
                new ApplyRkcModeItem(ApplyReservedKeyCombinationsMode.RemoteComputer),
                new ApplyRkcModeItem(ApplyReservedKeyCombinationsMode.LocalComputer),
                new ApplyRkcModeItem(ApplyReservedKeyCombinationsMode.None)
            };

            // The disconnect list is filled from UnattendedAccessDisconnect.ModesList in that
            // order. It is assigned only when complete, so the property change is raised once,
            // after every item is in place.
            var uaDisconnModesCollection = new UnattendedAccessDisconnectModesCollection();
            UnattendedAccessDisconnect.ModesList().ForEach(mode => uaDisconnModesCollection.Add(new UnattendedAccessDisconnectModeItem(mode)));
            UaDisconnModesCollection = uaDisconnModesCollection;

            // Four entries: no logging, low mapped to Error, high mapped to Info, and Debug.
            LogLevelsCollection = new LogLevelsCollection
            {
                new LogLevelItem(Res.strNoLog, LoggingLevel.NoLog),
                new LogLevelItem(Res.strLowLevel, LoggingLevel.Error),
                new LogLevelItem(Res.strHighLevel, LoggingLevel.Info),
                new LogLevelItem(Res.strDebugLevel, LoggingLevel.Debug)
            };
            // Units offered for lifetime values: minutes, hours and days, in that order.
            LifeTimesCollection = new LifeTimesCollection
            {
                new LifeTimeItem(Res.strMinutes, TimeUnits.TimeUnitsEnum.Minutes),
                new LifeTimeItem(Res.strHours, TimeUnits.TimeUnitsEnum.Hours),
                new LifeTimeItem(Res.strDays, TimeUnits.TimeUnitsEnum.Days),
            };
            // The three join modes; PinIsSet on each item tells whether that mode involves a PIN.
            JoinSessionModesCollection = new JoinSessionModesCollection
            {
                new JoinSessionModeItem(JoinSessionMode.NoConfirmation),
                new JoinSessionModeItem(JoinSessionMode.UserConfirmation),
                new JoinSessionModeItem(JoinSessionMode.PinCodeOnly)
            };
        }

        private AccessLevelsCollection _accessLevelsCollection;
        public AccessLevelsCollection AccessLevelsCollection
        {
            get => _accessLevelsCollection;
            private set
            {
                _accessLevelsCollection = value;
                OnPropertyChanged(nameof(AccessLevelsCollection));
            }
        }

        private SoundMuteCollection _soundMuteCollection;
        public SoundMuteCollection SoundMuteCollection
        {
            get => _soundMuteCollection;
            private set
            {
                _soundMuteCollection = value;
                OnPropertyChanged(nameof(SoundMuteCollection));
            }
        }

        private ApplyRkcModesCollection _applyRkcModesCollection;

        public ApplyRkcModesCollection ApplyRkcModesCollection
        {
            get => _applyRkcModesCollection;
            set
            {
                _applyRkcModesCollection = value;
                OnPropertyChanged(nameof(ApplyRkcModesCollection));
            }
        }

        private UnattendedAccessDisconnectModesCollection _uaDisconnModesCollection;

        public UnattendedAccessDisconnectModesCollection UaDisconnModesCollection
        {
            get => _uaDisconnModesCollection;
            set
            {
                _uaDisconnModesCollection = value;
                OnPropertyChanged(nameof(UaDisconnModesCollection));
            }
        }


        private LogLevelsCollection _logLevelsCollection;
        public LogLevelsCollection LogLevelsCollection
        {
            get => _logLevelsCollection;
            private set
            {
                _logLevelsCollection = value;
                OnPropertyChanged(nameof(LogLevelsCollection));
            }
        }

        private LifeTimesCollection _lifeTimesCollection;
        public LifeTimesCollection LifeTimesCollection
        {
            get => _lifeTimesCollection;
            private set
            {
                _lifeTimesCollection = value;
                OnPropertyChanged(nameof(LifeTimesCollection));
            }
        }

        private JoinSessionModesCollection _joinSessionModesCollection;

        public JoinSessionModesCollection JoinSessionModesCollection
        {
            get => _joinSessionModesCollection;
            set
            {
                _joinSessionModesCollection = value;
                OnPropertyChanged(nameof(JoinSessionModesCollection));
            }
        }
    }

    #region Collections

    [Obfuscation(Feature = "renaming")]
    public class AccessLevelsCollection : ObservableCollection<AccessLevelItem> { }

    /// <summary>
    /// Pairs a display name and image key with a full-control flag. The display name is reachable
    /// only through ToString.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public class AccessLevelItem
    {
        private readonly string _displayName;
        private readonly string _imageName;
        private readonly bool _isFullControl;

        public bool IsFullControl => _isFullControl;

        /// <summary>
        /// Looked up in BaseDialog.ResourceDictionary on each read, using the key passed to the
        /// constructor.
        /// </summary>
        public object Image => BaseDialog.ResourceDictionary[_imageName];

        public AccessLevelItem(string displayName, string imageName, bool isFullControl)
        {
            _displayName = displayName;
            _imageName = imageName;
            _isFullControl = isFullControl;
        }

        public override string ToString()
        {
            return _displayName;
        }
    }

    [Obfuscation(Feature = "renaming")]
    public class SoundMuteCollection : ObservableCollection<SoundMuteItem> { }

    /// <summary>
    /// Same shape as AccessLevelItem, but the flag tells whether sound is enabled.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public class SoundMuteItem
    {
        private readonly string _displayName;
        private readonly string _imageName;
        private readonly bool _isSoundEnabled;

        public bool IsSoundEnabled => _isSoundEnabled;

        public object Image => BaseDialog.ResourceDictionary[_imageName];

        public SoundMuteItem(string displayName, string imageName, bool soundEnabled)
        {
            _displayName = displayName;
            _imageName = imageName;
            _isSoundEnabled = soundEnabled;
        }

        public override string ToString()
        {
            return _displayName;
        }
    }

    [Obfuscation(Feature = "renaming")]
    public class LogLevelsCollection : ObservableCollection<LogLevelItem> { }

    /// <summary>
    /// Maps a display name to a LoggingLevel. The name is exposed only through ToString.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public class LogLevelItem
    {
        private readonly string _displayName;
        private readonly LoggingLevel _loggingLevel;

        public LoggingLevel LoggingLevel => _loggingLevel;

        public LogLevelItem(string displayName, LoggingLevel loggingLevel)
        {
            _displayName = displayName;
            _loggingLevel = loggingLevel;
        }

        public override string ToString()
        {
            return _displayName;
        }
    }

    [Obfuscation(Feature = "renaming")]
    public class LifeTimesCollection : ObservableCollection<LifeTimeItem> { }

    /// <summary>
    /// Exposes the display name both as a property and through ToString, next to its time unit.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public class LifeTimeItem
    {
        private readonly string _displayName;
        private readonly TimeUnits.TimeUnitsEnum _timeUnit;

        public string DisplayName => _displayName;

        public TimeUnits.TimeUnitsEnum TimeUnit => _timeUnit;

        public LifeTimeItem(string displayName, TimeUnits.TimeUnitsEnum lifeTimeEnum)
        {
            _displayName = displayName;
            _timeUnit = lifeTimeEnum;
        }

        public override string ToString()
        {
            return _displayName;
        }
    }

    [Obfuscation(Feature = "renaming")]
    public class ApplyRkcModesCollection : ObservableCollection<ApplyRkcModeItem> { }

    /// <summary>
    /// Has no ToString override; the text is in DisplayName, filled from the mode at construction.
    /// Mode is a public field, so assigning it later does not update DisplayName.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public class ApplyRkcModeItem
    {
        public string DisplayName { get; private set; }
        public ApplyReservedKeyCombinationsMode Mode;

        public ApplyRkcModeItem(ApplyReservedKeyCombinationsMode mode)
        {
            Mode = mode;
            DisplayName = ApplyReservedKeyCombinationsModes.GetDsc(Mode);
        }
    }

    [Obfuscation(Feature = "renaming")]
    public class UnattendedAccessDisconnectModesCollection : ObservableCollection<UnattendedAccessDisconnectModeItem> { }

    /// <summary>
    /// Same pattern as ApplyRkcModeItem, with the text from UnattendedAccessDisconnect.GetModeDsc.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public class UnattendedAccessDisconnectModeItem
    {
        public string DisplayName { get; private set; }
        public UnattendedAccessDisconnect.Mode Mode;

        public UnattendedAccessDisconnectModeItem(UnattendedAccessDisconnect.Mode mode)
        {
            Mode = mode;
            DisplayName = UnattendedAccessDisconnect.GetModeDsc(Mode);
        }
    }

    [Obfuscation(Feature = "renaming")]
    public class JoinSessionModesCollection : ObservableCollection<JoinSessionModeItem> { }

    [Obfuscation(Feature = "renaming")]
    public class JoinSessionModeItem
    {
        public string DisplayName { get; private set; }
        public JoinSessionMode Mode;

        public JoinSessionModeItem(JoinSessionMode mode)
        {
            Mode = mode;
            DisplayName = JoinSessionModes.GetDsc(Mode);
        }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// For the three modes listed in OptionsVM, this is true for NoConfirmation and PinCodeOnly
        /// and false for UserConfirmation.
        /// </summary>
        public bool PinIsSet => Mode != JoinSessionMode.UserConfirmation;
    }

    #endregion
}
