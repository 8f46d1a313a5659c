using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.Encryption;
using GalroLio.CommonHelpers.SystemInfo;
using GalroLio.CorpServices;
using GalroLio.CorpServices.Activation;
using GalroLio.Log;
using GalroLio.Wpf;
using GalroLio.Wpf.Controls;
using GalroLio.Wpf.Dialogs;
using GalroLio.Wpf.Properties;
using GalroLio.Wpf.Shared.WPF.Controls;
using GalroLio.Wpf.Utils;
using GalroLio.Wpf.ViewModel.Activation;
using GalroLio.WinApi;
using WinApiMonitors = GalroLio.WinApi.WinApiMonitors;

namespace GalroLio.Wpf.ViewModel
{
    [Obfuscation(Exclude = true)]
    public class MainMenuVM : INotifyPropertyChanged
    {
        private const string ClsName = "MainMenuVM";

        private static MainMenuVM _instance;
        public static MainMenuVM Instance
        {
            get
            {
                // The instance is created on first read and reused after that. The public
                // constructor can still create separate instances that do not share this one.
                return _instance ?? (_instance = new MainMenuVM());
            }
        }

        /// <summary>
        /// All visibility properties are computed on every read. Bindings only see a change when
        /// OnPropertyChanged is raised with the property's name.
        /// </summary>
        public bool MenuDiagnosticIsVisible
        {
            get { return !HardwareId.IsBootRestoreMode; }
        }
        public Visibility MenuDiagnosticVisibility
        {
            get
            {
                if (!MenuDiagnosticIsVisible)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility MenuWebsiteVisibility
        {
            get
            {
                if (HardwareId.IsBootRestoreMode)
                {
                    return Visibility.Collapsed;
                }

                if (!Common.GalroLioConfig.IsManaged)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Outside boot restore and managed mode, exactly one of Release and Manage licence is
        /// visible, depending on IsLicensed.
        /// </summary>
        public Visibility MenuReleaseLicenseVisibility
        {
            get
            {
                if (HardwareId.IsBootRestoreMode)
                {
                    return Visibility.Collapsed;
                }

                if (Common.GalroLioConfig.IsManaged)
                {
                    return Visibility.Collapsed;
                }

                if (Common.RaLicense.Instance.IsLicensed)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility MenuManageLicenseVisibility
        {
            get
            {
                if (HardwareId.IsBootRestoreMode)
                {
                    return Visibility.Collapsed;
                }

                if (Common.GalroLioConfig.IsManaged)
                {
                    return Visibility.Collapsed;
                }

                if (Common.RaLicense.Instance.IsLicensed)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Unlike most items this does not depend on IsManaged. It is hidden only in boot restore
        /// and quick-support modes.
        /// </summary>
        public bool MenuCheckForUpdateIsVisible
        {
            get
            {
                if (HardwareId.IsBootRestoreMode)
                {
                    return false;
                }

                if (Common.GalroLioConfig.IsQuickSupport)
                {
                    return false;
                }

                return true;
            }
        }
        public Visibility MenuCheckForUpdateVisibility
        {
            get
            {
                if (!MenuCheckForUpdateIsVisible)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility LeaveReviewVisibility
        {
            get
            {
                if (HardwareId.IsBootRestoreMode)
                {
                    return Visibility.Collapsed;
                }

                if (!Common.GalroLioConfig.IsManaged)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The unlicensed text is filled with the licensed product's display name.
        /// </summary>
        public string LeaveReviewText
        {
            get
            {
                if (Common.RaLicense.Instance.IsLicensed)
                {
                    return Resources.strClickHereToLeaveAReview;
                }

                return string.Format(Resources.strClickHereToLeaveAReviewAndGetDiscount, Common.RaLicenseDependantConfigStatic.ProductDisplayNameStandaloneLicensed);
            }
        }

        /// <summary>
        /// Unlicensed users get the offer link, so freeware is always true in that payload. The
        /// encrypted text is escaped because it may contain characters that are reserved in a query
        /// string.
        /// </summary>
        private string LeaveReviewUrl
        {
            get
            {
                if (!Common.RaLicense.Instance.IsLicensed)
                {
                    string data =
                        $"freeware={!Common.RaLicense.Instance.IsLicensed};email={Common.RaLicenseSettings.Instance.UserEmail};alias={Common.RaConfigStatic.ProductAlias}";

                    string encryptedData = AesHelper.Encrypt(data, "ENCRYPTION_KEY_PLACEHOLDER", false);
                    string encodedString = Uri.EscapeDataString(encryptedData);

                    return "https://www.vendor.example/offers/review/connect-pro?c=" + encodedString;
                }
                else
                {
                    return "https://www.g2.com/products/sylerio-connect/reviews";
                }
            }
        }

        public Visibility MenuOpenBackupLogsFolderVisibility
        {
            get
            {
                if (HardwareId.IsBootRestoreMode)
                {
                    return Visibility.Collapsed;
                }

                if (!Common.GalroLioConfig.IsManaged)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// This is derived from the Visibility value so the two can never disagree.
        /// </summary>
        public bool MenuOpenBackupLogsFolderIsVisible
        {
            get { return MenuOpenBackupLogsFolderVisibility == Visibility.Visible; }
        }

        //helpVisibility
        public Visibility MenuHelpVisibility
        {
            get
            {
                if (HardwareId.IsBootRestoreMode)
                {
                    return Visibility.Collapsed;
                }

                if (!Common.GalroLioConfig.IsManaged)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility MenuAboutVisibility
        {
            get
            {
                if (HardwareId.IsBootRestoreMode)
                {
                    return Visibility.Collapsed;
                }

                if (!Common.GalroLioConfig.IsManaged)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility LogoVisibility
        {
            get
            {
                if (HardwareId.IsBootRestoreMode)
                {
                    return Visibility.Collapsed;
                }

                if (!Common.GalroLioConfig.IsManaged)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This does nothing when there are no subscribers.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        public ICommand ShowVolumeControlCommand { get; protected set; }
        public ICommand ShowVolumeControlV2Command { get; protected set; }
        public ICommand ToggleSoundMuteCommand { get; protected set; }
        public ICommand ToggleForwardedSoundOutCommand { get; protected set; }
        public ICommand MenuDiagnosticCommand { get; protected set; }
        public ICommand MenuOpenBackupLogsFolderCommand { get; protected set; }

        public ICommand MenuWebsiteCommand { get; protected set; }

        public ICommand GoToLinkCommand { get; protected set; }
        public ICommand MenuCheckForUpdateCommand { get; protected set; }
        public ICommand MenuManageLicenseCommand { get; protected set; }
        public ICommand MenuReleaseLicenseCommand { get; protected set; }
        public ICommand MenuHelpCommand { get; protected set; }
        public ICommand MenuAboutCommand { get; protected set; }
        public ICommand LeaveReviewCommand { get; protected set; }

        public MainMenuVM()
        {
            ShowVolumeControlCommand = new CustomCommand(parameter => { ShowVolumeControl(parameter, Common.RaAudio.Instance); });
            ShowVolumeControlV2Command = new CustomCommand(parameter => { ShowVolumeControlV2(parameter, Common.RaAudio.Instance); });
            ToggleSoundMuteCommand = new CustomCommand(owner =>
            {
                // The command parameter is ignored. Each call flips the current state.
                Common.RaAudio.Instance.RecordedSoundOutEnabled = !Common.RaAudio.Instance.RecordedSoundOutEnabled;
            });
            ToggleForwardedSoundOutCommand = new CustomCommand(owner =>
            {
                Common.RaAudio.Instance.ForwardedSoundOutEnabled = !Common.RaAudio.Instance.ForwardedSoundOutEnabled;
            });
            // An IModalControls owner gets the diagnostics inline. Otherwise the owner must be a
            // Window or null, or the cast throws.
            MenuDiagnosticCommand = new CustomCommand(owner =>
            {
                var diagnosticControl = new DiagnosticControl();

                var show = owner as IModalControls;
                if (show != null)
                {
                    var modalItem = new ModalControlItem { UserControl = diagnosticControl };
                    show.ModalControls.Show(modalItem);
                }
                else
                {
                    ((DiagnosticControlVM) diagnosticControl.DataContext).DialogMargin = new Thickness(0);
                    var baseDlg = new BaseDialog
                    { UserControl = diagnosticControl, Owner = (Window)owner };
                    // SizeToContent is cleared because otherwise it would override the fixed
                    // 640×400 size set next.
                    baseDlg.ClearValue(Window.SizeToContentProperty);
                    baseDlg.Width = 640;
                    baseDlg.Height = 400;
                    baseDlg.ShowDialog();
                }
                
            });
            MenuOpenBackupLogsFolderCommand = new CustomCommand(OpenBackupLogsFolder);

            MenuWebsiteCommand = new CustomCommand(parameters => { CommonOsObjects.Web.GoToUrl(Common.RaConfigStatic.Website); });
            
            GoToLinkCommand = new CustomCommand(parameter =>
              {
                  CommonOsObjects.Web.GoToUrl((string)parameter);
              });
            
          
            MenuCheckForUpdateCommand = new CustomCommand(owner => { CheckForUpdate(owner, Common.AutoCompleteParams.NotSet); });
            MenuManageLicenseCommand = new CustomCommand(ownerDataContext =>
            {
                // Activation info is refreshed whether or not the dialog was cancelled.
                ManageLicense(ownerDataContext, true, isCancelled => { Common.RaLicense.Instance.ActivationInfoUpdated(); });
            });
            MenuReleaseLicenseCommand = new CustomCommand(ownerDataContext =>
            {
                // Releasing needs a DialogWindowVM to host its message boxes. With any other owner
                // it only logs and returns.
                var baseDialogVm = ownerDataContext as DialogWindowVM;
                if (baseDialogVm == null)
                {
                    Logger.Error(ClsName + ".MenuReleaseLicenseCommand: missing correct owner");
                    return;
                }

                var mbParams = new MessageBoxParameters
                {
                    MessageText = Resources.strReleaseLicenseMessage,
                    MessageBoxButton = MessageBoxButton.YesNo,
                    MessageBoxImage = MessageBoxImage.Question
                };
                // The closure reads the result from the same mbParams object, which holds the
                // chosen button once the box closes. Anything but Yes leaves the licence
                // untouched.
                mbParams.ActionOnClose = (o) =>
                    {
                        if (mbParams.MessageBoxResult != MessageBoxResult.Yes)
                        {
                            return;
                        }

                        // This must be captured here, inside the close callback on the UI thread,
                        // so both continuations can show message boxes.
                        // FromCurrentSynchronizationContext throws when the current thread has no
                        // synchronization context.
                        TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                        // The release runs off the UI thread. Exactly one of the two continuations
                        // below runs, chosen by whether this task faulted.
                        Task<ActivationErrorCodes> realeseLicenseTaskitem = 
                            Task.Factory.StartNew(Common.RaLicense.Instance.ReleaseLicense);

                        // NotOnFaulted means t.Result does not rethrow here. Faults are handled by
                        // the second continuation.
                        realeseLicenseTaskitem.ContinueWith((t) =>
                                {
                                    var releaseLicenseResult = t.Result;
                                    if (releaseLicenseResult != ActivationErrorCodes.NoError)
                                    {
                                        // NothingToReset (already released) counts as success. It is only
                                        // logged as a warning and then falls through to the
                                        // success path.
                                        if (releaseLicenseResult != ActivationErrorCodes.NothingToReset)
                                        {
                                            Logger.Error($"Releasing license. Error code: {t.Result}");

                                            var errorParams = new MessageBoxParameters
                                            {
                                                MessageText = string.Format(Resources.strReleasingLicenseError, Common.RaConfigStatic.SupportEmail),
                                                Caption = Resources.strReleasingLicenseCaption,
                                                MessageBoxButton = MessageBoxButton.OK,
                                                MessageBoxImage = MessageBoxImage.Error
                                            };
                                            baseDialogVm.ShowMessageBox(errorParams);
                                            return;
                                        }

                                        Logger.Warn($"Releasing license. Error code: {t.Result}");
                                    }

                                    Logger.Notice("License was successfully released.");
                                    Common.RaLicense.Instance.ActivationInfoUpdated();

                                    var mbParams = new MessageBoxParameters
                                    {
                                        MessageText = Resources.strLicenseReleasedSuccessfully,
                                        Caption = Common.RaConfigStatic.ProductDisplayName,
                                        MessageBoxButton = MessageBoxButton.OK,
                                        MessageBoxImage = MessageBoxImage.Information,
                                        ActionOnClose = (ob) =>
                                        {
                                            // The owner may expose a public parameterless
                                            // OnLicenseReleased. If it has none, GetMethod returns
                                            // null and nothing is called. Overloads of that name
                                            // would make GetMethod throw.
                                            ownerDataContext.GetType().GetMethod("OnLicenseReleased")?.Invoke(ownerDataContext, null);
                                        }
                                    };
                                    baseDialogVm.ShowMessageBox(mbParams);
                                }
                                , CancellationToken.None,
                                TaskContinuationOptions.NotOnFaulted,
                                uiScheduler);
                        // Flatten unwraps nested AggregateExceptions so the message of the first
                        // real inner exception is shown. Without one, the generic reset-error text
                        // stays.
                        realeseLicenseTaskitem.ContinueWith(
                            (t) =>
                            {
                                string errorMessage = Resources.strErrorResettingLicense;
                                if (t.Exception != null)
                                {
                                    var flattened = t.Exception.Flatten();
                                    if (flattened.InnerException != null)
                                    {
                                        errorMessage = flattened.InnerException.Message;
                                    }
                                }

                                var mbParams = new MessageBoxParameters
                                {
                                    MessageText = errorMessage,
                                    Caption = Resources.strReleasingLicenseCaption,
                                    MessageBoxButton = MessageBoxButton.OK,
                                    MessageBoxImage = MessageBoxImage.Error
                                };
                                baseDialogVm.ShowMessageBox(mbParams);
                            }
                            , CancellationToken.None,
                            TaskContinuationOptions.OnlyOnFaulted,
                            uiScheduler);
                    };
                baseDialogVm.ShowMessageBox(mbParams);
            });
            MenuHelpCommand = new CustomCommand((parameter) =>
            {
                CommonOsObjects.Web.GoToUrl($"https://help.vendor.example/remote-desktop");
            });
            MenuAboutCommand = new CustomCommand(parameter =>
            {
                try
                {
                    var onSecureDesktop = Common.AppState.Instance.OnSecureDesktop;
                    object ownerWindowOrModalControls;
                    // The parameter is either the owner itself or an object[] of {owner, bool}.
                    // The bool overrides the app's secure-desktop state.
                    var dataArray = parameter as object[];
                    if (dataArray != null)
                    {
                        ownerWindowOrModalControls = dataArray[0];
                        onSecureDesktop = (bool) dataArray[1];
                    }
                    else
                    {
                        ownerWindowOrModalControls = parameter;
                    }
                    var aboutControl = new AboutControl();
                    ((AboutVMBase)aboutControl.DataContext).IsOnSecureDesktop = onSecureDesktop;

                    var ownerWindow = ownerWindowOrModalControls as Window;
                    if (ownerWindow != null)
                    {
                        var aboutDlg = new BaseDialog
                        {
                            UserControl = aboutControl,
                            Owner = ownerWindow
                        };
                        aboutDlg.ShowDialog();
                    }
                    else
                    {
                        // An owner that is neither a Window nor IModalControls shows nothing.
                        var modalHolder = ownerWindowOrModalControls as IModalControls;
                        modalHolder?.ModalControls.Show(new ModalControlItem { UserControl = aboutControl });
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("MainMenuVM.MenuAboutCommand", ex);
                }
            });
            LeaveReviewCommand = new CustomCommand(parameter =>
            {
                try
                {
                    // The URL is built at click time, so it follows the current licence state and
                    // e-mail.
                    CommonOsObjects.Web.GoToUrl(LeaveReviewUrl);
                }
                catch (Exception ex)
                {
                    Logger.Error("Error occurred", ex);
                }
            });
        }

        /// <summary>
        /// The parameter is a Button, or an object[] with at least two items: a Button and an
        /// optional AutoExpandPanel. Without a Button nothing is shown.
        /// </summary>
        public void ShowVolumeControl(object parameter, Common.IVolumeControl volumeControl)
        {
            AutoExpandPanel autoPanel = null;
            Button btn;
            var dataArray = parameter as object[];
            if (dataArray != null && dataArray.Length > 1)
            {
                btn = dataArray[0] as Button;
                autoPanel = dataArray[1] as AutoExpandPanel;
            }
            else
            {
                btn = parameter as Button;
            }

            if (btn == null)
            {
                return;
            }

            const double iconWidth = 210;
            const double iconHeight = 70;
            var notifyLocation = EvalVolumeControlLocation(btn, iconWidth, iconHeight);

            WpfHelper.FindParent<Window>(btn);
            var controlWindow = new VolumeControlWindow(volumeControl);

            // PointToScreen gives device pixels, so dividing by the scale factors converts to the
            // units used for the window rectangle. For example, at a 1.5 scale X=1500 becomes
            // 1000.
            Rectangle desiredLocation = new Rectangle((int)(notifyLocation.X/BaseDialog.ScaleFactorX), (int) (notifyLocation.Y/BaseDialog.ScaleFactorY), (int)iconWidth, (int)iconHeight);
            WindowPosition.FitRectangle(ref desiredLocation, controlWindow.ResizeMode);
            WindowPosition.Set(controlWindow, desiredLocation);

            // The popup closes as soon as it loses activation. The IsClosed check stops a second
            // Close when Deactivated fires again while closing. KeepWindowOpen is cleared first so
            // the panel can collapse again.
            controlWindow.Deactivated += (sender, args) =>
            {
                if (!controlWindow.IsClosed)
                {
                    if (autoPanel != null)
                    {
                        autoPanel.KeepWindowOpen = false;
                    }
                    controlWindow.Close();
                }
            };

            if (autoPanel != null)
            {
                // This is set before Show so the AutoExpandPanel stays expanded while focus moves
                // into the popup. It is reset only in the Deactivated handler above.
                autoPanel.KeepWindowOpen = true;
            }
            controlWindow.Show();

            // сделали видимым - сфокусировали и активизировали
            controlWindow.Activate();
            // Setting Topmost to false and then back to true reapplies it, so the popup rises
            // above other topmost windows rather than keeping its old z-order.
            controlWindow.Topmost = false;
            controlWindow.Topmost = true;
            controlWindow.Focus();
        }

        /// <summary>
        /// This needs an object[] whose first item is a Button and whose second is a VolumeControl.
        /// A shorter array throws here and is only logged.
        /// </summary>
        public void ShowVolumeControlV2(object parameter, Common.IVolumeControl volumeControl)
        {
            try
            {
                var dataArray = parameter as object[];
                if (dataArray == null)
                {
                    return;
                }
                if (!(dataArray[0] is Button))
                {
                    return;
                }
                var controlHolder = dataArray[1] as VolumeControl;
                if (controlHolder == null)
                {
                    return;
                }

                ((VolumeControlVM)controlHolder.DataContext).VolumeControl = volumeControl;
                controlHolder.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Logger.Error("MainMenuVM.ShowVolumeControlV2", ex);
            }
        }

        /// <summary>
        /// The popup goes below the button when it fits inside the monitor work area, otherwise
        /// above it. For example, with the button at Y=1000, height 30, popup 70 and work bottom
        /// 1040, 1000+30+70=1100 exceeds 1040, so Y becomes 930. On an exception the point reached
        /// so far is returned, which is (0,0) if PointToScreen failed.
        /// </summary>
        private System.Windows.Point EvalVolumeControlLocation(System.Windows.Controls.Button btnVolume, double widthWin, double heightWin)
        {
            System.Windows.Point notifyLocation = new System.Windows.Point();
            try
            {
                notifyLocation = btnVolume.PointToScreen(new System.Windows.Point(0, 0));
                var monitor = WinMonitors.MonitorInfoFromPoint((int)notifyLocation.X, (int)notifyLocation.Y,
                    WinApiMonitors.MonitorFromPointFlags.MONITOR_DEFAULTTONEAREST);

                if (notifyLocation.Y + btnVolume.Height + heightWin <= monitor.WorkRect.Bottom)
                {
                    notifyLocation.Y += btnVolume.Height;
                }
                else
                {
                    notifyLocation.Y -= heightWin;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("MainMenuVM.EvalVolumeControlLocation", ex);
            }
            return notifyLocation;
        }

        /// <summary>
        /// dialogWindowVm supplies both the owner window and the caption.
        /// </summary>
        private void ShowError(DialogWindowVM dialogWindowVm, string message)
        {
            System.Windows.MessageBox.Show(dialogWindowVm.OwnerWindow, message, dialogWindowVm.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void OpenBackupLogsFolder(object parameter)
        {
            string clsName = $"{ClsName}.OpenBackupLogsFolder";
            var dialogWindowVm = parameter as DialogWindowVM;
            try
            {
                // The returned value is the logs folder path.
                string exeFileName = CorpOsObjects.Applications.GetBackupLogsFolder(out string error);

                // A non-empty error wins even if a path came back.
                if (!string.IsNullOrEmpty(error))
                {
                    Logger.Error($"{clsName}: {error}");
                    ShowError(dialogWindowVm, error.UCaseFirstLetter());
                    return;
                }
                // UseShellExecute must be true in .NET 8, where it defaults to false, so the
                // folder opens through the shell instead of being run as a program.
                Process.Start(new ProcessStartInfo
                {
                    FileName = exeFileName,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                Logger.Error(clsName, ex);
                ShowError(dialogWindowVm, ex.Message);
            }
        }

        public void CheckForUpdate(object owner, Common.AutoCompleteParams autoCompleteParams)
        {
            MethodInfo onAppShutdownMethodInfo = null;

            Window ownerWindow = owner as Window;
            // For a Window owner its DataContext is searched for OnApplicationShutdown. For an
            // IModalControls owner the owner itself is searched. Any other owner gets no shutdown
            // hook.
            object viewModel = ownerWindow != null ? ownerWindow.DataContext : owner is IModalControls ? owner : null;
            if (viewModel != null)
            {
                onAppShutdownMethodInfo = viewModel.GetType().GetMethod("OnApplicationShutdown");
            }
            var newVersionControl = new CheckNewVersionControl();
            CheckNewVersionVM newVerVm = (CheckNewVersionVM) newVersionControl.DataContext;
            if (onAppShutdownMethodInfo != null)
            {
                newVerVm.OnBeforeApplicationShutdown = () => { onAppShutdownMethodInfo.Invoke(viewModel, null); };
            }

            // MenuCheckForUpdateCommand passes NotSet, which is not null and so is assigned too.
            if (autoCompleteParams != null)
            {
                newVerVm.AutoCompleteParams = autoCompleteParams;
            }

            // True here means a separate BaseDialog. False means an inline modal item on the
            // owner.
            bool showOnModalHolder;
            Window modalWindow = null;
            var window = owner as Window;
            if (window != null)
            {
                modalWindow = window;
                showOnModalHolder = true;
            }
            else if (owner is IModalControls)
            {
                // An IModalControls owner gets the inline item only when it is a DialogWindowVM
                // whose window is visible. Otherwise a dialog is used, because a hidden window
                // cannot show it.
                showOnModalHolder = (owner as DialogWindowVM == null ||
                                     ((DialogWindowVM)owner).OwnerWindow.Visibility != Visibility.Visible);
            }
            else
            {
                showOnModalHolder = true;
            }

            if (showOnModalHolder)
            {
                var personalizeDlg = new BaseDialog
                {
                    UserControl = newVersionControl,
                    Owner = modalWindow
                };
                // A dialog with no owner window is put in the taskbar so the user can still find
                // it.
                if (modalWindow == null)
                {
                    personalizeDlg.ShowInTaskbar = true;
                }
                personalizeDlg.ShowDialog();
            }
            else
            {
                var modalItem = new ModalControlItem { UserControl = newVersionControl };
                ((IModalControls)owner).ModalControls.Show(modalItem);
            }
        }

        public void ManageLicense(object ownerDataContext, bool isChangeActivationType, OnActivationDialogClosed onClosed)
        {
            try
            {
                var manageLicenseDialog = LicenseHelperUi.GetManageLicenseDialog();
                var model = (SelectActivationControlVM)manageLicenseDialog.DataContext;
                model.IsChangeActivationType = isChangeActivationType;
                // IsCancelled is read when Closed fires, not when the handler is attached.
                model.Closed += (o, args) => { onClosed(model.IsCancelled); };

                IModalControls ownerModalHolder = null;
                if (ownerDataContext != null)
                {
                    ownerModalHolder = ownerDataContext as IModalControls;
                }
                // The dialog is shown only for an IModalControls owner. For any other owner it is
                // created but never shown, and onClosed is never called.
                if (ownerModalHolder != null)
                {
                    var modalItem = new ModalControlItem { UserControl = manageLicenseDialog };
                    ownerModalHolder.ModalControls.Show(modalItem);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("MainMenuVM.ManageLicense", ex);
            }
        }
        /// <summary>
        /// isCancelled reports whether the licence dialog was cancelled.
        /// </summary>
        public delegate void OnActivationDialogClosed(bool isCancelled);
    }
}
