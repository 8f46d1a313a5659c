using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using TorbeRo.Shared;
using TorbeRo.Shared.DynamicProxies;
using TorbeRo.Shared.WPF;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.Wpf.Controls.Options;
using GalroLio.WinApi;
using static GalroLio.WinApi.WinApiDialogs;

namespace GalroLio.Wpf.ViewModel.Options
{
    [Obfuscation(Feature = "base64-encryption_strings", Exclude = false, StripAfterObfuscation = true)]
    public class SecurityOptionsControlVM : OptionsPageVM
    {
        private const string ClsName = "SecurityOptionsControlVM";

        /// <summary>
        /// The same instance is wrapped by EditObject, and OK saves through this field rather than
        /// ProxiedObject.
        /// </summary>
        private readonly SecurityOptionsVM _optionsVm;

        public ConnectionControlVM ConnectionControlVM { get; set; }

        #region PreventInConnection

        private bool _preventInConnection;
        public bool PreventInConnection
        {
            get { return _preventInConnection; }
            set
            {
                _preventInConnection = value;
                OnPropertyChanged("PreventInConnection");
            }
        }

        #endregion

        #region IsPreventInConnectionFocused

        private bool _isPreventInConnectionFocused;
        public bool IsPreventInConnectionFocused
        {
            get { return _isPreventInConnectionFocused; }
            set
            {
                _isPreventInConnectionFocused = value;
                OnPropertyChanged("IsPreventInConnectionFocused");
            }
        }

        #endregion

        public CustomCommand CopyToClipboardCommand { get; protected set; }
        public CustomCommand SaveToFileCommand { get; protected set; }
        public CustomCommand GetPublicKeyCommand { get; protected set; }
        public CustomCommand ChangeCustomPasswordCommand { get; protected set; }
        public CustomCommand Setup2FaCommand { get; protected set; }
        public CustomCommand Setup2FaAltCodesCommand { get; protected set; }

        public override string Title
        {
            get { return Properties.Resources.strIncomingConnectionsSecurityConfigurationDialog_Title; }
        }

        public override Visibility BottomPanelVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility CancelButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility OkButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        /// <summary>
        /// _optionsVm is loaded before it is wrapped. The page mirrors and the previous
        /// command-line value are therefore seeded from stored values, and the OK lambda, although
        /// built first, only reads _optionsVm once it has been assigned.
        /// </summary>
        public SecurityOptionsControlVM()
        {
            CopyToClipboardCommand = new CustomCommand(CopyPublicKeyToClipboard);
            SaveToFileCommand = new CustomCommand(SavePublicKeyToFile);
            ChangeCustomPasswordCommand = new CustomCommand(ChangeCustomPassword);
            Setup2FaCommand = new CustomCommand(Setup2Fa);
            Setup2FaAltCodesCommand = new CustomCommand(Setup2FaAltCodes);
            GetPublicKeyCommand = new CustomCommand(GetPublicKey);
            
            OkButtonCommand = new CustomCommand(parameter =>
            {
                EditObject.Validate();

                if (EditObject.HasErrors)
                {
                    ShowMessageBox(new MessageBoxParameters()
                    {
                        MessageText = EditObject.Error,
                        Caption = Title,
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Error
                    });
                    return;
                }

                EditObject.EndEdit();
                _optionsVm.Save();

                OwnerWindow.DialogResult = true;
                OwnerWindow.Close();
            });

            _optionsVm = new SecurityOptionsVM();
            _optionsVm.Load();

            PreventInConnection = _optionsVm.PreventInConnection;

            JoinSessionModePinIsSet = _optionsVm.JoinSessionModeItem.PinIsSet;

            // The value that turning unattended access back on restores.
            _commandLineAccessEnabled_prevValue = _optionsVm.CommandLineAccessEnabled;
            EditObject = new DataErrorInfoProxy(_optionsVm);
            // Subscribed before BeginEdit. The handler itself ignores changes made outside an edit
            // session.
            EditObject.PropertyChanged += EditObject_PropertyChanged;
            EditObject.BeginEdit();
        }

        /// <summary>
        /// Switching PreventInConnection on always forces unattended access off. The managed-system
        /// warning takes precedence over the unattended-access warning, and with neither applying
        /// the reset happens silently.
        /// </summary>
        private void OnPreventInConnection_Changed()
        {
            object obj;
            EditObject.TryGetMember("PreventInConnection", out obj);
            // The edited object must expose these members as bool. Unboxing a null obj throws.
            PreventInConnection = (bool)obj;

            if (!PreventInConnection)
                return;

            EditObject.TryGetMember("UnattendedAccessEnabled", out obj);
            bool unattendedAccessEnabled = (bool)obj;

            if (RaConfig.Instance.ManagedSystemConfig.IsActive)
            {
                ShowMessageBox(new MessageBoxParameters()
                {
                    MessageText = Properties.Resources.strManagedSystemDeactivatedOnPreventInConnSet,
                    MessageBoxButton = MessageBoxButton.OK,
                    MessageBoxImage = MessageBoxImage.Warning
                });
            }
            else if (unattendedAccessEnabled)
            {
                ShowMessageBox(new MessageBoxParameters()
                {
                    MessageText = Properties.Resources.strResetUaEnabledOnPreventInConnSet,
                    MessageBoxButton = MessageBoxButton.OK,
                    MessageBoxImage = MessageBoxImage.Warning
                });
            }

            // This change raises PropertyChanged itself, which then runs
            // OnUnattendedAccessEnabled_Changed through the deferred handler.
            EditObject.TrySetMember("UnattendedAccessEnabled", false);
        }

        /// <summary>
        /// Command-line access follows unattended access. Turning unattended access off clears
        /// command-line access and disables the inactivity control. Turning it on sets command-line
        /// access back to true if _commandLineAccessEnabled_prevValue is true, and asks to enable
        /// custom passwords when they are off and the config is not managed.
        /// </summary>
        private void OnUnattendedAccessEnabled_Changed()
        {
            object obj;
            EditObject.TryGetMember("UnattendedAccessEnabled", out obj);
            bool unattendedAccessEnabled = (bool)obj;

            EditObject.TryGetMember("CommandLineAccessEnabled", out obj);
            bool commandLineAccessEnabled = (bool)obj;

            EditObject.TryGetMember("CustomPasswordsEnabled", out obj);
            bool customPasswordsEnabled = (bool)obj;

            EditObject.TryGetMember("DisconnectIfInactiveControl", out obj);
            // DisconnectIfInactiveControl must hold an InactivityOptionsControl whose DataContext
            // is an InactivityOptionsVM, or these casts throw.
            var inactivityVm = (InactivityOptionsVM)((InactivityOptionsControl)obj).DataContext;

            if (unattendedAccessEnabled)
            {
                if (_commandLineAccessEnabled_prevValue && !commandLineAccessEnabled)
                {
                    _skip_commandLineAccessEnabled_changed = true;
                    EditObject.TrySetMember("CommandLineAccessEnabled", true);
                    _skip_commandLineAccessEnabled_changed = false;
                }

                if (!customPasswordsEnabled && !GalroLioConfig.IsManaged)
                {
                    TurnOnCustomPasswordDialog();
                }

                inactivityVm.ControlEnabled = true;
                return;
            }

            if (commandLineAccessEnabled)
            {
                _skip_commandLineAccessEnabled_changed = true;
                EditObject.TrySetMember("CommandLineAccessEnabled", false);
                _skip_commandLineAccessEnabled_changed = false;
            }
            inactivityVm.ControlEnabled = false;
        }

        /// <summary>
        /// Reactions are deferred 50 ms and then run on the UI thread through
        /// WpfHelper.InvokeMethod, after the setter that raised the event has returned. Property
        /// names not listed here are ignored.
        /// </summary>
        private void EditObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes made after EndEdit, for example on OK, trigger nothing.
            if (!EditObject.IsEditing)
                return;


            bool skipCommandLineAccessChanged = _skip_commandLineAccessEnabled_changed;
            System.Threading.Tasks.Task.Delay(50).ContinueWith(ant =>
            {
                WpfHelper.InvokeMethod(() =>
                {
                    if (String.Equals(e.PropertyName, "PreventInConnection"))
                    {
                        OnPreventInConnection_Changed();
                    }
                    else if (String.Equals(e.PropertyName, "UnattendedAccessEnabled"))
                    {
                        OnUnattendedAccessEnabled_Changed();
                    }
                    else if (String.Equals(e.PropertyName, "CommandLineAccessEnabled"))
                    {
                        // Records a command-line change as the value to restore when unattended
                        // access is turned back on.
                        if (!skipCommandLineAccessChanged)
                        {
                            object obj;
                            EditObject.TryGetMember("CommandLineAccessEnabled", out obj);
                            _commandLineAccessEnabled_prevValue = (bool)obj;
                        }
                    }
                    else if (String.Equals(e.PropertyName, "JoinSessionModeItem"))
                    {
                        object obj;
                        EditObject.TryGetMember("JoinSessionModeItem", out obj);
                        // Assumes JoinSessionModeItem is never null while editing.
                        JoinSessionModePinIsSet = ((JoinSessionModeItem)obj).PinIsSet;
                    }
                    
                }, false);
            });
        }

        #region JoinSessionModePinIsSet

        private bool _joinSessionModePinIsSet;
        public bool JoinSessionModePinIsSet
        {
            get { return _joinSessionModePinIsSet; }
            set
            {
                _joinSessionModePinIsSet = value;
                OnPropertyChanged("JoinSessionModePinIsSet");
            }
        }

        #endregion

        /// <summary>
        /// ConnectionControlVM is not assigned in this class and must be set before the key
        /// commands run. Only Yes generates a new key pair; No keeps the current one.
        /// </summary>
        private void GetPublicKey(object o)
        {
            try
            {
                var mbParams = new MessageBoxParameters()
                {
                    OwnerWindow = OwnerWindow,
                    MessageText = Properties.Resources.strGenerateNewKeypairWarningMessage,
                    Caption = Properties.Resources.strGenerateNewKeypairDialog_Title,
                    MessageBoxButton = MessageBoxButton.YesNo,
                    MessageBoxImage = MessageBoxImage.Warning
                };
                mbParams.ActionOnClose = parameter =>
                {
                    if (mbParams.MessageBoxResult == MessageBoxResult.Yes)
                    {
                        ConnectionControlVM.GenerateServerStandaloneRsaParameters();
                    }
                };
                ShowMessageBox(mbParams);

            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".GetPublicKey", ex);
            }
        }

        private void SavePublicKeyToFile(object o)
        {
            try
            {
                // The suggested file name is "ra-key-" plus the computer name with characters
                // invalid in file names replaced.
                var suggestedName =
                    "ra-key-" + FileSystemHelper.ReplaceInvalidFileCharacters(RaConfig.Instance.GetComputerName());

                var dialogParams = new CommonDialogParameters()
                {
                    HWndOwner = Handle,
                    DialogTitle = Properties.Resources.SavePublicKeyFileDialog_Title,
                    DefFileName = suggestedName,
                    DefExt = "txt",
                    Filter = Properties.Resources.SavePublicKeyFileDialog_Filter,
                    Flags = WinApiDialogs.SaveFileDialogDefaultFlags() | OpenFileNameFlags.OFN_ALLOWMULTISELECT,
                    InitialDir = CommonOsObjects.FileSystem.GetUserKnownFolder(KnownFolder.Desktop)
                };
                // Cancelling the dialog writes nothing. An existing file at the chosen path is
                // overwritten.
                if (WinApiDialogs.SaveFileDialog(dialogParams))
                {
                    File.WriteAllText(dialogParams.FirstSelectedFullFileName, ConnectionControlVM.ServerRsaPublicKeyBase64);
                }
            }
            catch (Exception ex)
            {
                // Write and dialog failures are only logged; the user sees no message.
                Logger.Error(ClsName + ".SaveToFile", ex);
            }
        }

        private void CopyPublicKeyToClipboard(object o)
        {
            try
            {
                WinApiClipboard.SetText(ConnectionControlVM.ServerRsaPublicKeyBase64);
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".CopyToClipboard", ex);
            }
        }

        private void ChangeCustomPassword(object o)
        {
            // The custom password is limited to 15 characters. o is passed as withCheck, and the
            // member names follow the order PasswordUtils expects.
            PasswordUtils.ChangePassword(this, o, 15, new List<string>(3) { "FirstCustomPassword", "CustomPasswordsEnabled", "ChangeCustomPasswordCommandText" }, (sender, e) => OnCustomPasswordChanged());
        }


        /// <summary>
        /// When custom passwords are off or cannot be read, CustomPasswordActsAsPin is cleared so
        /// it never stays on without a custom password.
        /// </summary>
        public void OnCustomPasswordChanged()
        {
            object obj;
            EditObject.TryGetMember("CustomPasswordsEnabled", out obj);
            if (obj == null || !(bool)obj)
            {
                EditObject.TrySetMember("CustomPasswordActsAsPin", false);
            }
        }

        #region CommandLineAccess

        private bool _commandLineAccessEnabled_prevValue;
        private bool _skip_commandLineAccessEnabled_changed;

        #endregion

        /// <summary>
        /// OK enables custom passwords after 250 ms on the UI thread. Cancel leaves unattended
        /// access on without custom passwords.
        /// </summary>
        private void TurnOnCustomPasswordDialog()
        {
            try
            {
                var mbParams = new MessageBoxParameters()
                {
                    MessageText = Properties.Resources.strTurnOnCustomPassword,
                    MessageBoxButton = MessageBoxButton.OKCancel,
                    OkText = Properties.Resources.btnEnable_Text,
                    MessageBoxImage = MessageBoxImage.Warning
                };

                mbParams.ActionOnClose = o =>
                {
                    if (mbParams.MessageBoxResult == MessageBoxResult.OK)
                    {
                        System.Threading.Tasks.Task.Delay(250).ContinueWith(ant =>
                        {
                            WpfHelper.InvokeMethod(() =>
                            {
                                EditObject.TrySetMember("CustomPasswordsEnabled", true);
                            }, false);
                        });
                    }
                };

                ShowMessageBox(mbParams);
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".TurnOnCustomPasswordDialog", ex);
            }
        }

        /// <summary>
        /// Without a stored secret, the full 2FA setup runs. With one, nothing is opened here.
        /// </summary>
        public void On2FaChecked()
        {
            if (string.IsNullOrEmpty(RaConfig.Instance.ServerConfig.TwoFa.SecretCode))
            {
                Setup2Fa(null);
                return;
            }

            CheckTwoFaAltCodes();
        }

        /// <summary>
        /// The dialog's outcome is saved to RaConfig at once, independent of the page's OK or
        /// Cancel. Cancelling clears TwoFaEnabled only when no secret is stored, so cancelling a
        /// re-setup keeps the existing 2FA on.
        /// </summary>
        private void Setup2Fa(object emptyObject)
        {
            try
            {
                var uc = new Setup2FaControl();

                var viewModel = (Setup2FaControlVM)uc.DataContext;

                viewModel.Closed += (sender, e) =>
                {
                    if (viewModel.DialogResult.HasValue &&
                        viewModel.DialogResult.Value == true)
                    {
                        RaConfig.Instance.ServerConfig.TwoFa.AcceptParameters(viewModel.Parameters);
                        RaConfig.Instance.Save();
                        // Runs after the save so the alternative-codes check reads the newly
                        // accepted parameters.
                        Ensure2FaAltCodes();
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(RaConfig.Instance.ServerConfig.TwoFa.SecretCode))
                        {
                            EditObject.TrySetMember("TwoFaEnabled", false);
                        }
                    }
                };

                if (OwnerWindowVM is IModalControls ownerWindowVm)
                {
                    ownerWindowVm.ModalControls.Show(new ModalControlItem() { UserControl = uc });
                }
                else
                {
                    BaseDialog dialog = new BaseDialog { Owner = OwnerWindow, UserControl = uc };
                    dialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".Setup2Fa", ex);
            }
        }

        /// <summary>
        /// Opens the alternative-codes setup 250 ms later on the UI thread, and only when no valid
        /// codes exist.
        /// </summary>
        private void Ensure2FaAltCodes()
        {
            if (CheckTwoFaAltCodes())
                return;

            System.Threading.Tasks.Task.Delay(250).ContinueWith(ant =>
            {
                WpfHelper.InvokeMethod(() =>
                {
                    Setup2FaAltCodes(null);
                }, false);
            });
        }

        private bool CheckTwoFaAltCodes()
        {
            return RaConfig.Instance.ServerConfig.TwoFa.AlternativeCodes.ValidExists;
        }

        private void Setup2FaAltCodes(object emptyObject)
        {
            try
            {
                var uc = new Setup2FaAltCodesControl();

                var viewModel = (Setup2FaAltCodesControlVM)uc.DataContext;

                // RaConfig is saved only when the dialog reports changed codes.
                viewModel.Closed += (sender, e) =>
                {
                    if(viewModel.CodesChanged)
                        RaConfig.Instance.Save();
                };

                if (OwnerWindowVM is IModalControls ownerWindowVm)
                {
                    ownerWindowVm.ModalControls.Show(new ModalControlItem() { UserControl = uc });
                }
                else
                {
                    BaseDialog dialog = new BaseDialog { Owner = OwnerWindow, UserControl = uc };
                    dialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".Setup2FaAltCodes", ex);
            }
        }
    }
}
