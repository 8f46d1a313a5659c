/*
 * View-model base for the full-screen activation dialog: it holds the e-mail, license key and
 * trial-code inputs, validates them, and binds the dialog buttons and links to commands.
 * Subclasses choose the activation type and the description texts, and implement DoOperation,
 * which the OK button runs. Offline activation goes through a lazily built
 * OfflineActivationControl whose view model points back at this instance. When that control closes
 * with a true result, this dialog marks itself activated and closes. Callers read the outcome from
 * IsActivated, IsExit and IsCancelled after the dialog closes.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using TorbeRo.Shared.WPF;
using GalroLio.Wpf.Controls;
using GalroLio.Wpf.Controls.Activation;
using GalroLio.Wpf.Controls.Options;
using GalroLio.Wpf.Properties;
using static GalroLio.CommonHelpers.CommonOsObjects;
using GalroLio.CorpServices;
using GalroLio.CorpServices.Activation;
using GalroLio.Common;
using System.Xml;

#pragma warning disable CS0436 // Type conflicts with imported type

namespace GalroLio.Wpf.ViewModel.Activation
{
    [Obfuscation(Feature = "renaming", Exclude = false, ApplyToMembers = false)]
    public abstract class BaseActivationControlVM : DialogWindowVM
    {
        #region [Private vars]

        private const string ClsName = nameof(BaseActivationControlVM);

        private string _emailLabelText;
        private string _haveCodeButtonText;
        private string _enterEmailDescriptionText;
        private string _email;
        private string _licenseKey;
        private bool _useTrialActivationCode;
        private bool _allowTrialActivationCode;
        private string _trialActivationCode;

        private ActivationTypeEnum _offlineActivationType;
        private string _offlineLicenseEmail;
        private string _offlineServiceKey;
        private string _offlineActivationKey;
        private bool _operationIsInProgress;

        private bool _isChangeActivationType;

        private OfflineActivationControl _offlineActivationControl;
        private OfflineActivationControlVM _offlineActivationControlVm;

        #endregion
        #region [Private/protected Methods]

        /// <summary>
        /// Each subclass fixes which license kind the dialog activates; the value is exposed
        /// through ActivationType.
        /// </summary>
        protected abstract ActivationTypeEnum GetActivationType();

        /// <summary>
        /// Description shown while the trial-code field is active; ShowTrialActivationCode assigns
        /// it.
        /// </summary>
        public abstract string GetEnterCodeDescriptionText();

        /// <summary>
        /// Description shown while the e-mail field is active. HideTrialActivationCode assigns it,
        /// including from this base constructor, so overrides run before the subclass constructor
        /// body.
        /// </summary>
        public abstract string GetEnterEmailDescriptionText();

        /// <summary>
        /// Invoked by the OK command. That command is disabled while OperationIsInProgress is true,
        /// so an override that starts long work should set the flag.
        /// </summary>
        public abstract void DoOperation();

        #endregion
        #region [Public properties]

        public ActivationTypeEnum ActivationType
        {
            get { return GetActivationType(); }
        }

        public string SupportEmail
        {
            get
            {
                // Casts the shared license singleton; the cast throws InvalidCastException if
                // RaLicense.Instance is not an AbstractLicenseActivation.
                return ((AbstractLicenseActivation)RaLicense.Instance).GetSupportEmail();
            }
        }

        public string EmailLabelText
        {
            get { return _emailLabelText; }
            set
            {
                _emailLabelText = value;
                OnPropertyChanged("EmailLabelText");
            }
        }

        public string HaveCodeButtonText
        {
            get { return _haveCodeButtonText; }
            set
            {
                _haveCodeButtonText = value;
                OnPropertyChanged("HaveCodeButtonText");
            }
        }

        public string EnterEmailDescriptionText
        {
            get { return _enterEmailDescriptionText; }
            set
            {
                _enterEmailDescriptionText = value;
                OnPropertyChanged("EnterEmailDescriptionText");
            }
        }

        public string Email
        {
            get
            {
                if (!string.IsNullOrEmpty(_email))
                {
                    return _email.Trim();
                }
                return _email;
            }
            set
            {
                _email = value ?? string.Empty;
                OnPropertyChanged("Email");
            }
        }

        /// <summary>
        /// Same trim-on-read and null-to-empty rules as Email; IsLicenseKeyOk then expects the
        /// trimmed text to be a GUID.
        /// </summary>
        public string LicenseKey
        {
            get
            {
                if (!string.IsNullOrEmpty(_licenseKey))
                {
                    return _licenseKey.Trim();
                }
                return _licenseKey;
            }
            set
            {
                _licenseKey = value ?? string.Empty;
                OnPropertyChanged("LicenseKey");
            }
        }

        public bool UseTrialActivationCode
        {
            get { return _useTrialActivationCode; }
            set
            {
                _useTrialActivationCode = value;
                OnPropertyChanged("UseTrialActivationCode");
            }
        }

        /// <summary>
        /// Besides storing the flag, the setter switches the input mode: true shows the trial-code
        /// field and false hides it. Assigning it therefore overrides any mode the user chose with
        /// HaveCodeCommand.
        /// </summary>
        public bool AllowTrialActivationCode
        {
            get { return _allowTrialActivationCode; }
            set
            {
                _allowTrialActivationCode = value;
                OnPropertyChanged("AllowTrialActivationCode");

                if (_allowTrialActivationCode)
                {
                    ShowTrialActivationCode();
                }
                else
                {
                    HideTrialActivationCode();
                }
            }
        }

        /// <summary>
        /// Trimmed on read like Email, but the setter keeps null, so the getter returns null when
        /// no code has been set.
        /// </summary>
        public string TrialActivationCode
        {
            get
            {
                if (!string.IsNullOrEmpty(_trialActivationCode))
                {
                    return _trialActivationCode.Trim();
                }
                return _trialActivationCode;
            }
            set
            {
                _trialActivationCode = value;
                OnPropertyChanged("TrialActivationCode");
            }
        }

        /// <summary>
        /// True when the saved license settings hold no e-mail; a whitespace-only e-mail also
        /// counts as missing.
        /// </summary>
        public bool IsEmailNotExist => string.IsNullOrWhiteSpace(RaLicenseSettings.Instance.UserEmail);

        /// <summary>
        /// Checks the trimmed Email. An empty value gives the "not specified" message, and a value
        /// rejected by IsEmailAddress gives the "invalid format" message. On success errorMessage
        /// is empty, and each failure is also logged.
        /// </summary>
        public bool IsEmailOk(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrEmpty(Email))
            {
                Logger.Error($"{ClsName}.IsEmailOk: Email is empty");
                errorMessage = Resources.strLicensing_EmailIsNotSpecified;
                return false;
            }

            if (!AbstractLicenseActivation.IsEmailAddress(Email))
            {
                Logger.Error($"{ClsName}.IsEmailOk: Email has invalid format");
                errorMessage = Resources.strLicensing_EmailHasInvalidFormat;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only checks that a trial code is present; no format check is made.
        /// </summary>
        public bool IsTrialActivationCodeOk(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrEmpty(TrialActivationCode))
            {
                Logger.Error($"{ClsName}.IsTrialActivationCodeOk: code is empty");
                errorMessage = Resources.strLicensing_TrialActivationCodeIsNotSpecified;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The key must be non-empty and must pass IsGuid. GenerateServiceKeyCommand uses this
        /// check before building a Pro offline request.
        /// </summary>
        public bool IsLicenseKeyOk(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (string.IsNullOrEmpty(LicenseKey))
            {
                Logger.Error($"{ClsName}.IsLicenseKeyOk: key is empty");
                errorMessage = Resources.strLicensing_LicenseKeyIsNotSpecified;
                return false;
            }

            if (!AbstractLicenseActivation.IsGuid(LicenseKey))
            {
                Logger.Error($"{ClsName}.IsLicenseKeyOk: key has invalid format");
                errorMessage = Resources.strLicensing_LicenseKeyHasInvalidFormat;
                return false;
            }

            return true;
        }

        /// <summary>
        /// License kind chosen for the offline request. GenerateServiceKeyCommand branches on Pro
        /// and Free; any other value follows the non-Pro path with no product id and IsFreeware
        /// false.
        /// </summary>
        public ActivationTypeEnum OfflineActivationType
        {
            get { return _offlineActivationType; }
            set
            {
                _offlineActivationType = value;
                OnPropertyChanged("OfflineActivationType");
            }
        }

        /// <summary>
        /// E-mail used for a Pro offline request, kept separate from Email; it is trimmed on read
        /// and null becomes empty.
        /// </summary>
        public string OfflineLicenseEmail
        {
            get
            {
                if (!string.IsNullOrEmpty(_offlineLicenseEmail))
                {
                    return _offlineLicenseEmail.Trim();
                }
                return _offlineLicenseEmail;
            }
            set
            {
                _offlineLicenseEmail = value ?? string.Empty;
                OnPropertyChanged("OfflineLicenseEmail");
            }
        }

        /// <summary>
        /// Encrypted request text produced by GenerateServiceKeyCommand; EmailToSupportCommand also
        /// uses it as the mail body.
        /// </summary>
        public string OfflineServiceKey
        {
            get { return _offlineServiceKey; }
            set
            {
                _offlineServiceKey = value;
                OnPropertyChanged("OfflineServiceKey");
            }
        }

        /// <summary>
        /// Response text passed to ActivateOffline; OfflineActivateCommand is enabled only while it
        /// is non-empty.
        /// </summary>
        public string OfflineActivationKey
        {
            get { return _offlineActivationKey; }
            set
            {
                _offlineActivationKey = value;
                OnPropertyChanged("OfflineActivationKey");
            }
        }

        public CustomCommand HaveCodeCommand { get; private set; }

        public CustomCommand ReportIssueCommand { get; private set; }

        public CustomCommand ShowOfflineActivationCommand { get; private set; }

        public CustomCommand GenerateServiceKeyCommand { get; private set; }

        public CustomCommand OfflineActivateCommand { get; private set; }

        public CustomCommand EmailToSupportCommand { get; private set; }

        public CustomCommand ProxySettingsCommand { get; private set; }

        /// <summary>
        /// True while an activation request runs; the OK command's CanExecute check reads it to
        /// disable the button.
        /// </summary>
        public bool OperationIsInProgress
        {
            get { return _operationIsInProgress; }
            set
            {
                _operationIsInProgress = value;
                OnPropertyChanged("OperationIsInProgress");
            }
        }

        /// <summary>
        /// Decides what the Apply command does: when true, Apply records a cancellation, otherwise
        /// an exit.
        /// </summary>
        public bool IsChangeActivationType
        {
            get => _isChangeActivationType;
            set
            {
                _isChangeActivationType = value;
                ApplyButtonText = _isChangeActivationType ? Resources.btnCancel_Text : Resources.btnExit_Text;
            }

        }

        #endregion

        #region [Public Methods]

        /// <summary>
        /// Switches to trial-code mode. It sets the flag and swaps the label, the toggle link text
        /// and the description in one step, so all of them stay consistent.
        /// </summary>
        public void ShowTrialActivationCode()
        {
            UseTrialActivationCode = true;
            EmailLabelText = Resources.strLicensing_LinkActivationCode;
            HaveCodeButtonText = Resources.strLicensing_LinkDontHaveTrialActivationCode;
            EnterEmailDescriptionText = GetEnterCodeDescriptionText();
        }

        /// <summary>
        /// Reverse of ShowTrialActivationCode; returns the label, link and description texts to
        /// e-mail mode.
        /// </summary>
        public void HideTrialActivationCode()
        {
            UseTrialActivationCode = false;
            EmailLabelText = Resources.strLicensing_LabelEmail;
            HaveCodeButtonText = Resources.strLicensing_LinkHaveTrialActivationCode;
            EnterEmailDescriptionText = GetEnterEmailDescriptionText();
        }

        #endregion

        #region [ctor]

        /// <summary>
        /// Outcome flags read after close. The Cancel command sets IsCancelled, as does Apply in
        /// change-type mode; otherwise Apply sets IsExit. A successful offline activation or a
        /// subclass sets IsActivated.
        /// </summary>
        public bool IsCancelled { get; set; }

        public bool IsExit { get; protected set; }

        public bool IsActivated { get; protected set; }

        /// <summary>
        /// Dialog chrome: full screen, no resizing, no title bar, with the logo and bottom panel
        /// shown. OK starts the activation, Apply exits, the extra button uses the buy style, and
        /// Cancel is hidden.
        /// </summary>
        public override string Title => Resources.strStartFreewareDialog_Title;

        public override bool IsFullScreen => true;

        public override ResizeMode ResizeMode => ResizeMode.NoResize;

        public override Visibility TitleBarVisibility => Visibility.Collapsed;

        public override Visibility LogoVisibility => Visibility.Visible;

        public override Visibility BottomPanelVisibility => Visibility.Visible;

        public override Visibility OkButtonVisibility => Visibility.Visible;

        public override string OkButtonText => Resources.btnStartFreeware_Text;

        public override bool OkButtonIsDefault => true;

        public override Visibility CancelButtonVisibility => Visibility.Collapsed;

        public override Visibility ApplyButtonVisibility => Visibility.Visible;

        public override string ApplyButtonText => Resources.btnExit_Text;

        public override string ExtraButtonText => Resources.btnBuyOnline_Text;

        public override Visibility ExtraButtonVisibility => Visibility.Visible;

        public override object ExtraButtonStyle => BaseDialog.ButtonTemplatesDictionary["BuyButtonStyle"];

        /// <summary>
        /// Creates every command first, then sets the initial trial-code state from the saved
        /// settings, which calls the abstract description getters.
        /// </summary>
        protected BaseActivationControlVM() : base()
        {
            ControlMargin = new Thickness(0);

            IsCancelled = false;
            // OK runs the subclass's DoOperation and is disabled while OperationIsInProgress is
            // true.
            OkButtonCommand = new CustomCommand(new CustomCommandParameters
            {
                ExecuteMethod = p => DoOperation(),
                CanExecuteMethod = parameter => !OperationIsInProgress
            });

            // Cancel is hidden by CancelButtonVisibility, but if triggered it still records a
            // cancellation and closes.
            CancelButtonCommand = new CustomCommand(p =>
            {
                IsCancelled = true;
                OnClosed();
            });


            // Apply closes the dialog as a cancellation when IsChangeActivationType is set, and as
            // an exit otherwise.
            ApplyButtonCommand = new CustomCommand(p =>
            {
                if (IsChangeActivationType)
                {
                    IsCancelled = true;
                }
                else
                {
                    IsExit = true;
                }

                OnClosed();
            });

            // Opens the configured purchase page.
            ExtraButtonCommand = new CustomCommand(p =>
            {
                Web.GoToUrl(RaConfigStatic.BuyPage);
            });

            // Casts OwnerWindowVM to IModalControls and shows a diagnostic control as a modal
            // overlay. The cast throws if the owner does not implement that interface.
            ReportIssueCommand = new CustomCommand(p =>
            {
                ((IModalControls)OwnerWindowVM).ModalControls.Show(new ModalControlItem() { UserControl = new DiagnosticControl() });
            });

            // Builds the offline control only once, then shows that same instance as a modal
            // overlay on each call.
            ShowOfflineActivationCommand = new CustomCommand(p =>
            {
                InitOfflineActivation();
                ((IModalControls)OwnerWindowVM).ModalControls.Show(new ModalControlItem() { UserControl = _offlineActivationControl });
            });

            // Builds the encrypted offline request from the current inputs and stores it in
            // OfflineServiceKey. For Pro, the command is enabled only when LicenseKey is non-blank
            // and OfflineLicenseEmail is non-empty. For other types it needs a non-empty Email, or
            // a non-empty TrialActivationCode in trial mode.
            GenerateServiceKeyCommand = new CustomCommand(new CustomCommandParameters
            {
                ExecuteMethod = p =>
                {
                    string errorMessage;
                    // A Pro request first needs a well-formed license key; other types skip this
                    // check.
                    if (OfflineActivationType == ActivationTypeEnum.Pro && !IsLicenseKeyOk(out errorMessage))
                    {
                        ShowMessageBox(new MessageBoxParameters
                        {
                            MessageText = errorMessage,
                            Caption = Title,
                            MessageBoxButton = MessageBoxButton.OK,
                            MessageBoxImage = MessageBoxImage.Exclamation
                        });

                        return;
                    }
                    
                    // For Pro, or when a trial code is used, the online Email is saved as the
                    // stored user e-mail and the stored activation key is cleared before the
                    // request is built.
                    if (OfflineActivationType == ActivationTypeEnum.Pro || UseTrialActivationCode)
                    {
                        RaLicenseSettings.Instance.UserEmail = this.Email;
                        RaLicenseSettings.Instance.ActivateKey = string.Empty;
                        RaLicenseSettings.Instance.Save();
                    }

                    // Pro requests carry OfflineLicenseEmail; other types carry Email, or an empty
                    // e-mail in trial mode. For example, Free with a trial code gives an empty
                    // e-mail, the freeware product id, the trimmed trial code and IsFreeware true.
                    string email;
                    if (OfflineActivationType == ActivationTypeEnum.Pro)
                    {
                        email = OfflineLicenseEmail;
                    }
                    else
                    {
                        email = UseTrialActivationCode ? string.Empty : Email;
                    }

                    // Only the Free type supplies the freeware product id; every other type sends
                    // an empty one.
                    string productId = OfflineActivationType == ActivationTypeEnum.Free ? ((AbstractLicenseActivation)RaLicense.Instance).GetFreewareProductId() : string.Empty;

                    var activationParameters = new OfflineActivationParameters
                    {
                        Email = email,
                        ProductId = productId,
                        ActivationKey = OfflineActivationType == ActivationTypeEnum.Pro ? LicenseKey : string.Empty,
                        TrialActivationCode = (OfflineActivationType == ActivationTypeEnum.Pro)
                                                    ? string.Empty
                                                    : (UseTrialActivationCode) ? TrialActivationCode : string.Empty,
                        IsFreeware = ((OfflineActivationType == ActivationTypeEnum.Free)),

                    };
                    // The license singleton encrypts the parameters, and the result replaces any
                    // earlier service key.
                    OfflineServiceKey = ((AbstractLicenseActivation)RaLicense.Instance).GetOfflineActivationRequestEncrypted(activationParameters);
                },
                CanExecuteMethod = p => OfflineActivationType != ActivationTypeEnum.Pro
                                            ? !UseTrialActivationCode
                                                    ? !string.IsNullOrEmpty(Email)
                                                    : !string.IsNullOrEmpty(TrialActivationCode)
                                            : !string.IsNullOrWhiteSpace(LicenseKey) && !string.IsNullOrEmpty(OfflineLicenseEmail)
            });

            // Applies the key from the support response. On success, a confirmation box is shown;
            // closing it sets the offline dialog's result to true. Through the Closed handler
            // attached in InitOfflineActivation, that marks this dialog activated and closes it.
            OfflineActivateCommand = new CustomCommand(
                    new CustomCommandParameters
                    {
                        ExecuteMethod = p =>
                        {
                            try
                            {
                                // Makes sure _offlineActivationControlVm exists, because the
                                // success callback below dereferences it even if the offline
                                // control was never shown.
                                InitOfflineActivation();
                                string outMsg;
                                if (((BaseLicenseActivation)RaLicense.Instance).ActivateOffline(OfflineActivationKey, out outMsg))
                                {
                                    ShowMessageBox(new MessageBoxParameters
                                    {
                                        MessageText = Resources.strLicensing_ProductActivated,
                                        MessageBoxButton = MessageBoxButton.OK,
                                        MessageBoxImage = MessageBoxImage.Information,
                                        ActionOnClose = (a) =>
                                        {
                                            _offlineActivationControlVm.DialogResult = true;
                                            _offlineActivationControlVm.OnClosed();
                                        }
                                    });
                                }
                                else
                                {
                                    Logger.Error($"{ClsName}.OfflineActivation: failed; Email: {Email}, LicenseKey: , ActivationKey: {OfflineActivationKey}");

                                    // Uses the text returned by ActivateOffline if there is any;
                                    // otherwise it uses the generic failure text filled with the
                                    // support address.
                                    string outMessage = string.IsNullOrEmpty(outMsg) ? string.Format(Resources.strLicensing_ActivationFailed, ((AbstractLicenseActivation)RaLicense.Instance).GetSupportEmail()) : outMsg;

                                    // An expired license replaces either message with the expiry
                                    // text.
                                    if (((BaseLicenseActivation)RaLicense.Instance).IsExpired)
                                    {
                                        outMessage = Resources.strLicensing_ActivationLicenseExpired;
                                    }

                                    ShowMessageBox(new MessageBoxParameters
                                    {
                                        MessageText = outMessage,
                                        MessageBoxButton = MessageBoxButton.OK,
                                        MessageBoxImage = MessageBoxImage.Error
                                    });
                                }
                            }
                            catch (XmlException e)
                            {
                                // An XmlException raised during activation gets the generic
                                // failure message with the support address instead of the
                                // exception text.
                                Logger.Error($"{nameof(BaseActivationControlVM)}.OfflineActivation, key=" + OfflineActivationKey, e);
                                string outMessage = string.Format(Resources.strLicensing_ActivationFailed, ((AbstractLicenseActivation)RaLicense.Instance).GetSupportEmail());
                                ShowMessageBox(new MessageBoxParameters
                                {
                                    MessageText = outMessage,
                                    MessageBoxButton = MessageBoxButton.OK,
                                    MessageBoxImage = MessageBoxImage.Error
                                });
                            }
                            catch (Exception e)
                            {
                                // Any other exception is logged together with the key, and its own
                                // message is shown to the user.
                                Logger.Error($"{nameof(BaseActivationControlVM)}.OfflineActivation, key=" + OfflineActivationKey, e);
                                ShowMessageBox(new MessageBoxParameters
                                {
                                    MessageText = e.Message,
                                    MessageBoxButton = MessageBoxButton.OK,
                                    MessageBoxImage = MessageBoxImage.Error
                                });
                            }
                        },
                        CanExecuteMethod = p => !string.IsNullOrEmpty(OfflineActivationKey)
                    });

            // Opens a mailto link to the support address with a fixed subject and the service key
            // as the body. For key K the URI becomes "mailto:<support>?subject=Offline
            // Activation&body=K".
            EmailToSupportCommand = new CustomCommand(p =>
            {
                string recepient = "mailto:" + ((AbstractLicenseActivation)RaLicense.Instance).GetSupportEmail();
                string subj = "Offline Activation";
                string body = OfflineServiceKey;
                var uri = String.Format(@"{0}?subject={1}&body={2}", recepient, subj, body);
                Logger.Notice($"{ClsName}.EmailToSupport: " + uri);
                // A failure to launch the mail handler is logged and shown rather than propagated.
                try
                {
                    Web.GoToUrl(uri, true);
                }
                catch (Exception e)
                {
                    Logger.Error($"{ClsName}.EmailToSupport", e);
                    ShowMessageBox(new MessageBoxParameters
                    {
                        MessageText = e.Message,
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Error
                    });
                }
            });

            // Toggles between the e-mail and trial-code input modes.
            HaveCodeCommand = new CustomCommand(p =>
            {
                if (UseTrialActivationCode)
                {
                    HideTrialActivationCode();
                }
                else
                {
                    ShowTrialActivationCode();
                }
            });

            // Shows the proxy settings only when the owner supports modal overlays; otherwise it
            // does nothing.
            ProxySettingsCommand = new CustomCommand(p =>
            {
                if (OwnerWindowVM is IModalControls ws)
                {
                    UserControl uc = new ProxySettingsControl();
                    ws.ModalControls.Show(new ModalControlItem
                    {
                        UserControl = uc
                    });
                }
            });


            // With no stored e-mail the trial code is allowed, and this assignment briefly shows
            // trial-code mode. The HideTrialActivationCode call below returns to e-mail mode, so
            // the dialog always starts on the e-mail field.
            AllowTrialActivationCode = string.IsNullOrWhiteSpace(RaLicenseSettings.Instance.UserEmail);

            // Prefills a trial code saved in settings; an empty stored code leaves the field as it
            // is.
            if (!string.IsNullOrEmpty(RaLicenseSettings.Instance.TrialActivationCode))
            {
                TrialActivationCode = RaLicenseSettings.Instance.TrialActivationCode;
            }

            HideTrialActivationCode();
        }

        /// <summary>
        /// Creates the offline control and its view model on first use only. Later calls return
        /// early, so the Closed handler is attached once.
        /// </summary>
        private void InitOfflineActivation()
        {
            if (_offlineActivationControl != null)
            {
                return;
            }

            _offlineActivationControl = new OfflineActivationControl();

            _offlineActivationControlVm = new OfflineActivationControlVM();
            // The offline view model gets this instance, so its bound fields and commands act on
            // this dialog's state.
            _offlineActivationControlVm.ActivationVM = this; // передаем активацию для работы с программой
            // A true DialogResult on close means offline activation succeeded, so this dialog
            // records IsActivated and closes too. False or null leaves it open.
            _offlineActivationControlVm.Closed += (sender, args) =>
            {
                if (_offlineActivationControlVm.DialogResult.HasValue)
                {
                    if (_offlineActivationControlVm.DialogResult.Value)
                    {
                        IsActivated = true;
                        OnClosed();
                    }
                }
            };
            _offlineActivationControl.DataContext = _offlineActivationControlVm;
        }

        #endregion
    }
}
