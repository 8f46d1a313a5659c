/*
 * First screen of the activation flow. The user picks Free, Trial or Pro from ActivationTypes, and
 * Next opens the matching child control as a modal item over the owner window. Each child control
 * is created lazily once, and its view model's Closed event is routed to
 * SelectActivationControl_Closed. That handler decides from the child's IsCancelled, IsExit and
 * IsActivated flags whether this dialog also closes. IsChangeActivationType switches the screen
 * into a mode where the Pro option is preselected and cancel means going back rather than exiting.
 * IsCancelled tells the caller whether the dialog ended without activation.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using GalroLio.Wpf.Controls.Activation;

using TorbeRo.Shared.WPF;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.CorpServices.Activation;

namespace GalroLio.Wpf.ViewModel.Activation
{
    [Obfuscation()]
    public class SelectActivationControlVM : DialogWindowVM
    {
        FreewareActivationControl _freewareActivationControl;
        TrialActivationControl _trialActivationControl;
        LicenseActivationControl _licenseActivationControl;

        private ActivationTypeCollectionVM _activationTypes;
        private bool _isContinueTrialMode;
        private bool _isChangeActivationType;

        /// <summary>
        /// The control and its subscription are created together on first access. Later calls reuse
        /// the same instance, so the Closed handler is attached only once.
        /// </summary>
        FreewareActivationControl FreewareActivationControl
        {
            get
            {
                if (_freewareActivationControl == null)
                {
                    _freewareActivationControl = new FreewareActivationControl();
                    ((FreewareActivationControlVM) _freewareActivationControl.DataContext).Closed += SelectActivationControl_Closed;
                }

                return _freewareActivationControl;
            }
        }

        /// <summary>
        /// Same lazy pattern as the freeware control: one instance, one Closed subscription.
        /// </summary>
        TrialActivationControl TrialActivationControl
        {
            get
            {
                if (_trialActivationControl == null)
                {
                    _trialActivationControl = new TrialActivationControl();
                    ((TrialActivationControlVM) _trialActivationControl.DataContext).Closed +=
                        SelectActivationControl_Closed;
                }

                return _trialActivationControl;
            }
        }

        /// <summary>
        /// Same lazy pattern. The license control's view model reports back through
        /// SelectActivationControl_Closed.
        /// </summary>
        LicenseActivationControl LicenseActivationControl
        {
            get
            {
                if (_licenseActivationControl == null)
                {
                    _licenseActivationControl = new LicenseActivationControl();
                    ((LicenseActivationControlVM) _licenseActivationControl.DataContext).Closed +=
                        SelectActivationControl_Closed;
                }

                return _licenseActivationControl;
            }
        }

        public ActivationTypeCollectionVM ActivationTypes
        {
            get { return _activationTypes; }
        }

        /// <summary>
        /// When this is true, choosing Trial just closes this dialog instead of opening the trial
        /// form. See DoOperation.
        /// </summary>
        public virtual bool ContinueTrialMode
        {
            get { return _isContinueTrialMode; }
            set
            {
                _isContinueTrialMode = value;
                OnPropertyChanged("ContinueTrialMode");
            }
        }
        
        public bool IsChangeActivationType
        {
            get { return _isChangeActivationType; }
            set
            {
                _isChangeActivationType = value;
                // In change mode the cancel button reads as a plain cancel; otherwise it reads as
                // exit.
                CancelButtonText = _isChangeActivationType ? Properties.Resources.btnCancel_Text : Properties.Resources.btnExit_Text;

                if (_isChangeActivationType)
                {
                    var isFreewareAllowed = Common.RaLicense.Instance.GetTrialStatus() != TrialCheckStatus.Expired &&
                                            Common.RaLicense.Instance.IsFreeWare;

                    // Index 0 is the Free entry, given the order in InitActivationTypesCollection.
                    // Its visibility depends on the trial status and the freeware state.
                    ActivationTypes[0].Visibility = isFreewareAllowed ? Visibility.Collapsed : Visibility.Visible;

                    // Free and Trial are unchecked and Pro is checked, so exactly one option stays
                    // selected. Each First call throws if that activation type is missing from the
                    // list.
                    ActivationTypes.First(a => a.ActivationType == ActivationTypeEnum.Free).Checked = false;
                    ActivationTypes.First(a => a.ActivationType == ActivationTypeEnum.Trial).Checked = false;
                    ActivationTypes.First(a => a.ActivationType == ActivationTypeEnum.Pro).Checked = true;
                }
            }
        }

        /// <summary>
        /// This becomes true when the user presses Exit here or chooses exit inside a child
        /// control. It stays false after a successful activation.
        /// </summary>
        public bool IsCancelled { get; private set; }

        public override string Title
        {
            get { return Properties.Resources.strActivationDialog_Title; }
        }

        public override bool IsFullScreen
        {
            get { return true; }
        }

        public override ResizeMode ResizeMode
        {
            get { return ResizeMode.CanResize; }
        }

        public override Visibility TitleBarVisibility
        {
            get { return Visibility.Collapsed; }
        }

        public override Visibility LogoVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility BackButtonVisibility
        {
            get { return Visibility.Collapsed; }
        }

        public override Visibility BottomPanelVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility OkButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override string OkButtonText
        {
            get { return Properties.Resources.btnNext_Text; }
        }

        public override bool OkButtonIsDefault 
        { 
            get { return true; }
        }

        public override Visibility CancelButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override string CancelButtonText
        {
            get { return Properties.Resources.btnExit_Text; }
        }

        public override string ExtraButtonText
        {
            get { return Properties.Resources.btnBuyOnline_Text; }
        }

        public override Visibility ExtraButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override object ExtraButtonStyle
        {
            get { return BaseDialog.ButtonTemplatesDictionary["BuyButtonStyle"]; }
        }

        /// <summary>
        /// The commands are created before the collection. The Free option starts checked, so
        /// DoOperation always finds a checked entry.
        /// </summary>
        public SelectActivationControlVM()
        {
            ControlMargin = new Thickness(0);

            ExtraButtonCommand = new CustomCommand(new CustomCommandParameters
            {
                ExecuteMethod = p =>
                {
                    // The buy button opens the configured purchase page through the shared web
                    // helper.
                    CommonOsObjects.Web.GoToUrl(RaConfigStatic.BuyPage, false);
                }
            });

            OkButtonCommand = new CustomCommand(new CustomCommandParameters
            {
                ExecuteMethod = p =>
                {
                    DoOperation();
                }
            });

            IsCancelled = false;

            CancelButtonCommand = new CustomCommand(new CustomCommandParameters
            {
                ExecuteMethod = p =>
                {
                    // The flag is set before OnClosed so that listeners on Closed can already read
                    // it.
                    IsCancelled = true;
                    OnClosed();
                }
            });

            InitActivationTypesCollection();
        }

        /// <summary>
        /// The list order is Free, Trial, Pro, and the IsChangeActivationType setter relies on Free
        /// being at index 0.
        /// </summary>
        private void InitActivationTypesCollection()
        {
            _activationTypes = new ActivationTypeCollectionVM
            {
                new ActivationTypeVM
                {
                    ImageId = "useFreeLicensePicture",
                    Title = Properties.Resources.strLicensing_RadioButtonFree,
                    Description = Properties.Resources.strLicensing_RadioButtonFree_Dsc,
                    ActivationType = ActivationTypeEnum.Free,
                    Checked = true
                },
                new ActivationTypeVM
                {
                    ImageId = "startTrialPicture",
                    Title = Properties.Resources.strLicensing_RadioButtonTrial,
                    Description = Properties.Resources.strLicensing_RadioButtonTrial_Dsc,
                    ActivationType = ActivationTypeEnum.Trial
                },
                new ActivationTypeVM
                {
                    ImageId = "activateLicensePicture",
                    Title = Properties.Resources.strLicensing_RadioButtonPro,
                    Description = Properties.Resources.strLicensing_RadioButtonPro_Dsc,
                    ActivationType = ActivationTypeEnum.Pro
                }

            };
        }
        
        /// <summary>
        /// This handles Closed from any child view model. A sender that is not a
        /// BaseActivationControlVM is logged and ignored.
        /// </summary>
        private void SelectActivationControl_Closed(object sender, EventArgs e)
        {
            var licenseControl = sender as BaseActivationControlVM;
            if (licenseControl == null)
            {
                Logger.Error("SelectActivationControl_Closed: _dataContext is null");
                return;
            }

            // A cancelled child only resets its own flag and returns to this selection screen. The
            // reset lets the same cached instance be opened again cleanly.
            if (licenseControl.IsCancelled)
            {
                licenseControl.IsCancelled = false;
                return;
            }

            // Exit in a child ends the whole flow and is reported as cancelled.
            if (licenseControl.IsExit)
            {
                IsCancelled = true;
                OnClosed();
                return;
            }

            // If none of the flags is set, the child closed without a result and this dialog stays
            // open.
            if (licenseControl.IsActivated)
            {
                OnClosed();
            }
        }

        public void DoOperation()
        {
            // First throws if no option is checked. The initial list and the change-mode setter
            // both keep one checked.
            var activationType = ActivationTypes.First(a => a.Checked).ActivationType;

            UserControl viewControl = null;
            switch (activationType)
            {
                case ActivationTypeEnum.Trial:
                    // Continuing an existing trial needs no further input, so the dialog closes at
                    // once.
                    if (ContinueTrialMode)
                    {
                        OnClosed();
                        return;
                    }
                    viewControl = TrialActivationControl;
                    break;
                case ActivationTypeEnum.Pro:
                    viewControl = LicenseActivationControl;
                    break;
                // The default branch covers Free and any other enum value.
                default:
                    viewControl = FreewareActivationControl;
                    break;
            }

            var viewModel = viewControl.DataContext as BaseActivationControlVM;
            if (viewModel != null)
            {
                // The mode is copied to the child before it is shown, so the child's first layout
                // already reflects it.
                viewModel.IsChangeActivationType = IsChangeActivationType;
            }

            ((IModalControls)OwnerWindowVM).ModalControls.Show(new ModalControlItem
            {
                UserControl = viewControl
            });

            // Focus is set after Show, once the control has been added to the modal host.
            var iViewControl = viewControl as Controls.IUserControl;
            if (iViewControl != null)
            {
                iViewControl.SetInitialFocus();
            }
        }

    }
}
