/*
 * Edits the security part of RaConfig.Instance.ServerConfig. Load copies config values into
 * notifying properties and into the inactivity control's InactivityOptionsVM; Save writes them
 * back. Some setters cascade: FirstCustomPassword refreshes the button text and may switch custom
 * passwords off, and TwoFaEnabled refreshes the 2FA button text. Lookups into OptionsVM.Instance
 * collections use First, so matching items must exist or Load throws.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.Wpf.Controls.Options;
using GalroLio.Wpf.Dialogs;
using GalroLio.Wpf.Properties;

namespace GalroLio.Wpf.ViewModel.Options
{
   [Obfuscation]
   public class SecurityOptionsVM : IOptionsVM, INotifyPropertyChanged
   {
      private bool _preventInConnection;
      private JoinSessionModeItem _joinSessionModeItem;
      private int _passwordLength;
      private ObservableCollection<int> _passwordLengths;

      public bool PreventInConnection
      {
         get { return _preventInConnection; }
         set
         {
            _preventInConnection = value;
            OnPropertyChanged("PreventInConnection");
         }
      }


      public JoinSessionModeItem JoinSessionModeItem
      {
         get { return _joinSessionModeItem; }
         set
         {
            _joinSessionModeItem = value;
            OnPropertyChanged("JoinSessionModeItem");
         }
      }

      public void SetJoinSessionModeItem(JoinSessionMode mode)
      {
         // First throws InvalidOperationException when no item carries the given mode.
         JoinSessionModeItem = OptionsVM.Instance.JoinSessionModesCollection.First(item => item.Mode == mode);
      }

      /// <summary>
      /// Performs the same lookup as SetJoinSessionModeItem but returns the item without changing
      /// the current selection.
      /// </summary>
      public JoinSessionModeItem GetJoinSessionModeItem(JoinSessionMode mode)
      {
         return OptionsVM.Instance.JoinSessionModesCollection.First(item => item.Mode == mode);
      }

      public int PasswordLength
      {
         get { return _passwordLength; }
         set
         {
            _passwordLength = value;
            OnPropertyChanged("PasswordLength");
         }
      }

      public ObservableCollection<int> PasswordLengths
      {
         get { return _passwordLengths; }
         set
         {
            _passwordLengths = value;
            OnPropertyChanged("PasswordLengths");
         }
      }

      private string _passwordLifetimeStringValue;

      /// <summary>
      /// Validation rejects a null or empty value, using the resource message as the error text.
      /// </summary>
      [Required(AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "strResetPinMustBeSpecified")]
      public string PasswordLifetimeStringValue
      {
         get
         {
            // The getter turns "0" into "1" and stores it, so a zero lifetime is shown and saved
            // as 1. Any other text, including non-numeric text, passes through unchanged.
            if (_passwordLifetimeStringValue == "0")
            {
               _passwordLifetimeStringValue = "1";
            }
            return _passwordLifetimeStringValue;
         }
         set
         {
            _passwordLifetimeStringValue = value;
            OnPropertyChanged("PasswordLifetimeStringValue");
         }
      }

      private LifeTimeItem _passwordLifeTimeItem;

      public LifeTimeItem PasswordLifeTimeItem
      {
         get { return _passwordLifeTimeItem; }
         set
         {
            _passwordLifeTimeItem = value;
            OnPropertyChanged("PasswordLifeTimeItem");
         }
      }

      private bool _customPasswordsEnabled;

      public bool CustomPasswordsEnabled
      {
         get { return _customPasswordsEnabled; }
         set
         {
            _customPasswordsEnabled = value;
            OnPropertyChanged("CustomPasswordsEnabled");
         }
      }

      private string _firstCustomPassword;

      public string FirstCustomPassword
      {
         get { return _firstCustomPassword; }
         set
         {
            _firstCustomPassword = value;
            OnPropertyChanged("FirstCustomPassword");
            // The button text is recomputed from the new password on every assignment, including
            // the one in Load.
            ChangeCustomPasswordCommandText = PasswordUtils.EvalChangePasswordCommandText(_firstCustomPassword);

            // This can only switch custom passwords off. Because Load sets CustomPasswordsEnabled
            // before FirstCustomPassword, a password that PasswordUtils rejects overrides a stored
            // Enabled of true.
            if (!PasswordUtils.EvalPasswordEnabled(_firstCustomPassword))
               CustomPasswordsEnabled = false;
         }
      }

      private string _changeCustomPasswordCommandText;

      public string ChangeCustomPasswordCommandText
      {
         get { return _changeCustomPasswordCommandText; }
         set { 
            _changeCustomPasswordCommandText = value;
            OnPropertyChanged("ChangeCustomPasswordCommandText");
         }
      }

      private bool _customPasswordActsAsPin;

      public bool CustomPasswordActsAsPin
      {
         get { return _customPasswordActsAsPin; }
          set
          {
             _customPasswordActsAsPin = value;
             OnPropertyChanged("CustomPasswordActsAsPin");
          }
      }

      private bool _unattendedAccessEnabled;
      public bool UnattendedAccessEnabled
      {
         get { return _unattendedAccessEnabled; }
         set
         {
            _unattendedAccessEnabled = value;
            OnPropertyChanged("UnattendedAccessEnabled");
         }
      }

      private bool _commandLineAccessEnabled;
      public bool CommandLineAccessEnabled
      {
         get { return _commandLineAccessEnabled; }
         set
         {
            _commandLineAccessEnabled = value;
            OnPropertyChanged("CommandLineAccessEnabled");
         }
      }

      private bool _isEncryptionRequired;

      public bool IsEncryptionRequired
      {
         get { return _isEncryptionRequired; }
         set
         {
            _isEncryptionRequired = value;
            OnPropertyChanged("IsEncryptionRequired");
         }
      }

      private bool _resetRsaPublicKeyAfterManagedSession;
      public bool ResetRsaPublicKeyAfterManagedSession
      {
         get { return _resetRsaPublicKeyAfterManagedSession; }
         set
         {
            _resetRsaPublicKeyAfterManagedSession = value;
            OnPropertyChanged("ResetRsaPublicKeyAfterManagedSession");
         }
      }

      private bool _2FaEnabled;
      public bool TwoFaEnabled
      {
         get { return _2FaEnabled; }
         set
         {
            _2FaEnabled = value;
            OnPropertyChanged("TwoFaEnabled");

            // The text depends on whether a secret code is already stored in the config, not on
            // the new flag value; setting this property is what refreshes it.
            Setup2FaCommandText = String.IsNullOrEmpty(RaConfig.Instance.ServerConfig.TwoFa.SecretCode) ? Resources.btnSet2Fa_Text : Resources.btnReset2Fa_Text;
         }
      }

      private string _setup2FaCommandText;

      public string Setup2FaCommandText
      {
         get { return _setup2FaCommandText; }
         set {
            _setup2FaCommandText = value;
            OnPropertyChanged("Setup2FaCommandText");
         }
      }

      private bool _defaultIsFullControl;
      public bool DefaultIsFullControl
      {
         get { return _defaultIsFullControl; }
         set
         {
            _defaultIsFullControl = value;
            OnPropertyChanged("DefaultIsFullControl");
         }
      }

      private InactivityOptionsControl _disconnectIfInactiveControl;
      public InactivityOptionsControl DisconnectIfInactiveControl
      {
         get
         {
            // The control is built on first access, and its caption and tooltip are set on its
            // DataContext. That DataContext must be an InactivityOptionsVM, or the cast throws.
            if (_disconnectIfInactiveControl == null)
            {
               _disconnectIfInactiveControl = new InactivityOptionsControl();
               InactivityOptionsVM proxy = (InactivityOptionsVM)_disconnectIfInactiveControl.DataContext;
               proxy.EnabledCaption = Resources.chkDisconnectIfInactive_Text;
               proxy.EnabledToolTip = Resources.strDisconnectIfInactive_ToolTip;
            }

            return _disconnectIfInactiveControl;
         }
      }

      protected virtual void OnPropertyChanged(string propertyName)
      {
         var handler = PropertyChanged;
         if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
      }

      public event PropertyChangedEventHandler PropertyChanged;

      public void Load()
      {
         var config = RaConfig.Instance.ServerConfig;

         PreventInConnection = config.PreventIncomingConnection;
         UnattendedAccessEnabled = config.UnattendedAccessEnabled;
         // Command-line access loads as enabled only together with unattended access. For example,
         // unattended false with command-line true loads as false.
         CommandLineAccessEnabled = UnattendedAccessEnabled && config.CommandLineAccessEnabled;
         CustomPasswordsEnabled = config.CustomPasswords.Enabled;
         // Only the first stored custom password is shown; an empty list gives null.
         FirstCustomPassword = config.CustomPasswords.Count == 0 ? null : config.CustomPasswords.GetFirst().Password;
         CustomPasswordActsAsPin = config.CustomPasswords.ActsAsPin;
         // Reading DisconnectIfInactiveControl creates the control on first use, so Load works
         // before any view has touched it.
         InactivityOptionsVM disconnectIfInactive = (InactivityOptionsVM)DisconnectIfInactiveControl.DataContext;
         disconnectIfInactive.Load(config.DisconnectIfInactiveConfig);
         // The inactivity settings are editable only when unattended access is on.
         disconnectIfInactive.ControlEnabled = config.UnattendedAccessEnabled;

         SetJoinSessionModeItem(config.JoinSessionMode);

         PasswordLength = RaConfig.Instance.ServerConfig.Password.Length;
         // The length choices come from Password.ValidLengths(), and PasswordLength is set from
         // the config independently of that list.
         PasswordLengths = RaConfig.Instance.ServerConfig.Password.ValidLengths();

         PasswordLifetimeStringValue = RaConfig.Instance.ServerConfig.Password.Lifetime.ToString();
         PasswordLifeTimeItem = OptionsVM.Instance.LifeTimesCollection.First(a => a.TimeUnit == RaConfig.Instance.ServerConfig.Password.LifetimeUnits);
         IsEncryptionRequired = config.IsEncryptionRequired;
         ResetRsaPublicKeyAfterManagedSession = config.ResetRsaPublicKeyAfterManagedSession;
         TwoFaEnabled = config.TwoFa.Enabled;
         DefaultIsFullControl = config.DefaultClientControlEnabled;
      }

      public void Save()
      {
         var config = RaConfig.Instance.ServerConfig;

         config.PreventIncomingConnection = PreventInConnection;
         config.UnattendedAccessEnabled = UnattendedAccessEnabled;
         config.CommandLineAccessEnabled = CommandLineAccessEnabled;
         config.CustomPasswords.Enabled = CustomPasswordsEnabled;

         // The list is rebuilt from scratch, so any stored passwords beyond the first are dropped.
         // A null or empty FirstCustomPassword saves an empty list, and RecalcIsSet runs only once
         // the list is final.
         config.CustomPasswords.RemoveAll();
         if (!string.IsNullOrEmpty(FirstCustomPassword))
            config.CustomPasswords.Add(new RaCustomPassword { Password = FirstCustomPassword });
         config.CustomPasswords.RecalcIsSet();

         config.CustomPasswords.ActsAsPin = CustomPasswordActsAsPin;

         InactivityOptionsVM disconnectIfInactive = (InactivityOptionsVM)DisconnectIfInactiveControl.DataContext;
         disconnectIfInactive.Save(config.DisconnectIfInactiveConfig);

         // JoinSessionModeItem must be non-null here, which Load ensures through
         // SetJoinSessionModeItem.
         config.JoinSessionMode = JoinSessionModeItem.Mode;

         config.Password.Length = PasswordLength;
         // TryParse leaves result at 0 on failure, so text such as "abc" or null saves a lifetime
         // of 0. "0" itself never reaches this point because the getter returns "1".
         int.TryParse(PasswordLifetimeStringValue, out int result);
         config.Password.Lifetime = result;
         config.Password.LifetimeUnits = PasswordLifeTimeItem.TimeUnit;
         config.IsEncryptionRequired = IsEncryptionRequired;
         config.ResetRsaPublicKeyAfterManagedSession = ResetRsaPublicKeyAfterManagedSession;
         // Only the enabled flag is saved here; the 2FA secret and other TwoFa data are left as
         // they are.
         config.TwoFa.Enabled = TwoFaEnabled;
         config.DefaultClientControlEnabled = DefaultIsFullControl;
      }
   }
}
