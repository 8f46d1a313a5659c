/*
 * Runs an update dialog. Once the window loads, it checks for a newer version on a background task
 * and reports the result through change-notifying properties. The OK command downloads the setup
 * file with progress reporting and then hands it to an installer. The cancel command cancels any
 * running download and closes the dialog. When AutoCompleteParams is set, a one-shot timer presses
 * OK or Cancel by itself after the check finishes, and the flag it sets makes installation go
 * through the service client without a prompt.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GalroLio.Common;
using static GalroLio.Common.AppInstaller;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public class CheckNewVersionVM : DialogWindowVM
    {
        private const string ClsName = "CheckNewVersionVM";

        public string NewVersion { get; set; }
        public string DownloadUrl { get; set; }
        public bool ForceCheckForUpdate { get; set; }

        public delegate void OnBeforeApplicationShutdownDelegate();
        /// <summary>
        /// Invoked by Install just before either installation path starts, so subscribers can act
        /// before the application shuts down; when nothing is attached, nothing is called.
        /// </summary>
        public OnBeforeApplicationShutdownDelegate OnBeforeApplicationShutdown;

        public CheckNewVersionVM()
        {
            // Cancel stops and clears the auto-complete timer and resets AutoCompleteParams to
            // NotSet, then cancels a running download; the null-conditional covers the case where
            // no download was ever started.
            CancelButtonCommand = new CustomCommand(parameter =>
            {
                TerminateAutoCompleteTimer();
                AutoCompleteParams = AutoCompleteParams.NotSet;
                _downloadCancellationTokenSource?.Cancel();
                // When hosted inside another window's view model, closing goes through OnClosed;
                // otherwise the owner window is closed directly.
                if (OwnerWindowVM != null)
                {
                    OnClosed();
                }
                else
                {
                    OwnerWindow?.Close();
                }
            });

            // Stops the auto-complete timer before StartUpdate, so a pending automatic decision
            // does not act on top of a download started by hand.
            OkButtonCommand = new CustomCommand(parameter =>
            {
                TerminateAutoCompleteTimer();
                StartUpdate();
            });
        }

        public override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            // The check begins only once the window is loaded, and each load starts a new check.
            CheckForUpdates();
        }

        #region Properties

        /// <summary>
        /// Set to InProgress when the check starts, then updated with every state that
        /// CheckForUpdate reports through its callback.
        /// </summary>
        private CheckForUpdateState _checkForUpdateStatus; 

        public CheckForUpdateState CheckForUpdateStatus
        {
            get => _checkForUpdateStatus;
            set
            {
                _checkForUpdateStatus = value;
                OnPropertyChanged(nameof(CheckForUpdateStatus));
            }
        }

        private string _checkForUpdateErrorMessage;

        public string CheckForUpdateErrorMessage
        {
            get => _checkForUpdateErrorMessage;
            set
            {
                _checkForUpdateErrorMessage = value;
                OnPropertyChanged(nameof(CheckForUpdateErrorMessage));
            }
        }


        private bool _isLatestVersion;
        
        public bool IsLatestVersion
        {
            get => _isLatestVersion;
            set
            {
                _isLatestVersion = value;
                OnPropertyChanged(nameof(IsLatestVersion));
            }
        }

        private bool _isNewVersionAvailable;
        
        public bool IsNewVersionAvailable
        {
            get => _isNewVersionAvailable;
            set
            {
                _isNewVersionAvailable = value;
                OnPropertyChanged(nameof(IsNewVersionAvailable));
                // Also notifies OkButtonVisibility, because that computed property reads this
                // flag.
                OnPropertyChanged(nameof(OkButtonVisibility));
            }
        }

        /// <summary>
        /// Starts as true and is set false only when an update is required but CheckForUpdate's
        /// result says it is not enabled.
        /// </summary>
        private bool _isUpdateEnabled = true;

        public bool IsUpdateEnabled
        {
            get => _isUpdateEnabled;
            set
            {
                _isUpdateEnabled = value;
                OnPropertyChanged(nameof(IsUpdateEnabled));
            }
        }

        private string _newVersionAvailableText;

        public string NewVersionAvailableText
        {
            get => _newVersionAvailableText;
            set
            {
                _newVersionAvailableText = value;
                OnPropertyChanged(nameof(NewVersionAvailableText));
            }
        }


        private string _newFeaturesText;

        public string NewFeaturesText
        {
            get => _newFeaturesText;
            set
            {
                _newFeaturesText = value;
                OnPropertyChanged(nameof(NewFeaturesText));
            }
        }

        /// <summary>
        /// Reuses CheckForUpdateState for the download: InProgress while running, then Succeeded or
        /// Failed.
        /// </summary>
        private CheckForUpdateState _downloadNewVersionStatus;

        public CheckForUpdateState DownloadNewVersionStatus
        {
            get => _downloadNewVersionStatus;
            set
            {
                _downloadNewVersionStatus = value;
                OnPropertyChanged(nameof(DownloadNewVersionStatus));
                // OkButtonVisibility depends on the download state, so it is notified here too.
                OnPropertyChanged(nameof(OkButtonVisibility));
            }
        }

        /// <summary>
        /// Holds a percentage from 0 to 100, because the progress handler multiplies the reported
        /// fraction by 100.
        /// </summary>
        private double _downloadProgress;

        public double DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                _downloadProgress = value;
                OnPropertyChanged(nameof(DownloadProgress));
            }
        }

        private string _downloadErrorMessage;

        public string DownloadErrorMessage
        {
            get => _downloadErrorMessage;
            set
            {
                _downloadErrorMessage = value;
                OnPropertyChanged(nameof(DownloadErrorMessage));
            }
        }

        #endregion Properties

        #region IDialogWindowVM Members
        public override string Title { get => Properties.Resources.CheckForUpdateDialog_Title; }
        public override Visibility BottomPanelVisibility { get => Visibility.Visible; }

        public override Visibility CancelButtonVisibility => Visibility.Visible;
        public override string CancelButtonText => Properties.Resources.btnCancel_Text;

        /// <summary>
        /// Example: with a new version available and updates enabled, the button shows before the
        /// download, collapses while status is InProgress, stays collapsed after Succeeded, and
        /// shows again after Failed so the user can retry.
        /// </summary>
        public override Visibility OkButtonVisibility
        {
            get
            {
                if (IsNewVersionAvailable && IsUpdateEnabled &&
                   (DownloadNewVersionStatus == CheckForUpdateState.NotStarted || DownloadNewVersionStatus == CheckForUpdateState.Failed) )
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public override string OkButtonText => Properties.Resources.btnInstallNewVersion_Text;

        #endregion


        #region AutoComplete
      
        private Timer _autoCompleteTimer;
        /// <summary>
        /// Never holds null, because the setter maps null to NotSet; IsSet and TimeoutMs can
        /// therefore be read without checks.
        /// </summary>
        private AutoCompleteParams _autoCompleteParams = AutoCompleteParams.NotSet;
        private bool _autoCompleteInProgress;

        public AutoCompleteParams AutoCompleteParams
        {
            get => _autoCompleteParams;
            set { _autoCompleteParams = value ?? AutoCompleteParams.NotSet; }
        }

        private void StartAutoCompleteTimer()
        {
            // Due time is TimeoutMs and the period is -1, so the callback fires once.
            _autoCompleteTimer = new System.Threading.Timer(AutoCompleteTimerCallbackProc, null, AutoCompleteParams.TimeoutMs, -1 );
        }

        private void TerminateAutoCompleteTimer()
        {
            if (_autoCompleteTimer != null)
            {
                _autoCompleteTimer.Dispose();
                _autoCompleteTimer = null;
            }
        }


        /// <summary>
        /// Runs on a thread-pool thread. The flag set here is later read by StartInstall and
        /// Install to skip the message box and use the service client. Cancel is marshalled through
        /// WpfHelper because it closes a window.
        /// </summary>
        private void AutoCompleteTimerCallbackProc(object state)
        {
            TerminateAutoCompleteTimer();
            _autoCompleteInProgress = true;
            if (IsNewVersionAvailable && IsUpdateEnabled)
            {
                OkButtonCommand.Execute(null);
            }
            else
            {
                WpfHelper.InvokeMethod(() => CancelButtonCommand.Execute(null), false);
            }
        }

        #endregion

        #region Private Methods

        private void CheckForUpdates()
        {
            // The whole check runs off the UI thread, so every property below raises its change
            // notification from the background task.
            Task.Run(()=> 
            {
                CheckForUpdateStatus = CheckForUpdateState.InProgress;
                // The callback forwards each intermediate state reported by CheckForUpdate into
                // CheckForUpdateStatus.
                var result = CheckForUpdate(state => CheckForUpdateStatus = state);
                if (!result.Result)
                {
                    // On failure only the error text is set; the availability flags keep whatever
                    // values they had.
                    CheckForUpdateErrorMessage = result.Error;
                }
                else
                {
                    // An update is required but not allowed. The dialog still reports a new
                    // version, but IsUpdateEnabled is false, so the OK button stays collapsed and
                    // a different message resource is used.
                    if (result.UpdateRequired && !result.UpdateEnabled())
                    {
                        IsUpdateEnabled = false;
                        IsLatestVersion = false;
                        IsNewVersionAvailable = true;
                        NewVersionAvailableText =
                            string.Format(Properties.Resources.strNewerVersionAvailableUpgradeWinToInstall,
                                NewVersion, RaConfigStatic.ProductDisplayName);
                    }
                    else
                    {
                        // Otherwise both flags come from UpdateRequired: when it is false,
                        // IsLatestVersion is true and IsNewVersionAvailable is false. DownloadUrl
                        // stored here is what StartUpdate downloads.
                        IsLatestVersion = !result.UpdateRequired;
                        IsNewVersionAvailable = !IsLatestVersion;
                        NewVersion = result.ProductInformation.lastVersion;
                        NewVersionAvailableText = string.Format(Properties.Resources.strNewerVersionAvailable, NewVersion, RaConfigStatic.ProductDisplayName);
                        NewFeaturesText = result.ProductInformation.releaseDescription;
                        DownloadUrl = result.ProductInformation.downloadUrl;
                    }
                }

                // The timer starts only after the check completes, whatever the outcome, so the
                // callback decides on the final flags.
                if (AutoCompleteParams.IsSet)
                {
                    StartAutoCompleteTimer();
                }
            });
        }

        /// <summary>
        /// Replaced on every StartUpdate; Cancel always cancels the most recent one.
        /// </summary>
        private CancellationTokenSource _downloadCancellationTokenSource;

        public void StartUpdate()
        {
            // Each attempt gets a fresh source, so a retry after a cancel does not start with an
            // already-cancelled token.
            _downloadCancellationTokenSource = new CancellationTokenSource();
            DownloadNewVersionStatus = CheckForUpdateState.InProgress;
            DownloadProgress = 0;

            // Progress<T> runs the handler on the synchronization context captured at
            // construction, if there is one. Example: a reported 0.25 becomes 25.
            var progress = new Progress<float>((value) =>
            {
                DownloadProgress = value * 100;
            });

            // The continuation runs on every outcome. Both a cancel and a fault set Failed, which
            // brings the OK button back.
            DownloadSetupFileAsync(DownloadUrl, null, true, progress, _downloadCancellationTokenSource).ContinueWith(t =>
            {
                if (t.IsCanceled)
                {
                    DownloadNewVersionStatus = CheckForUpdateState.Failed;
                }
                else if (t.Exception != null)
                {
                    // The task's exception is an AggregateException, so the inner exception is
                    // logged as the actual cause.
                    Logger.Error("CheckNewVersionVM.StartUpdate.Download", t.Exception.InnerException);
                    DownloadNewVersionStatus = CheckForUpdateState.Failed;
                }
                else
                {
                    DownloadNewVersionStatus = CheckForUpdateState.Succeeded;
                    // On success the task result is the setup file name. StartInstall is
                    // marshalled through WpfHelper because it may show a message box.
                    WpfHelper.InvokeMethod(() => StartInstall(DownloadUrl, t.Result), false);
                }
            });
        }

        /// <summary>
        /// In auto-complete mode it installs straight away; otherwise it tells the user the
        /// application will close and installs when the message box is closed. Exceptions are
        /// logged here instead of being passed back to the caller.
        /// </summary>
        private void StartInstall(string sourceUrl, string setupName)
        {
            try
            {
                if (_autoCompleteInProgress)
                {
                    Install(sourceUrl, setupName);
                }
                else
                {
                    ShowMessageBox(new MessageBoxParameters
                    {
                        MessageText = "Application should be closed to complete updating to the new version.",
                        Caption = Title,
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Information,
                        ActionOnClose = _ => Install(sourceUrl, setupName)
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CheckNewVersionVM.StartInstall", ex);
            }
        }

        /// <summary>
        /// Declared volatile so a value set on one thread is seen on others. It is never reset, so
        /// only the first call to Install that reaches the assignment goes on.
        /// </summary>
        private volatile bool _closingAppInProgress;

        private void Install(string sourceUrl, string setupName)
        {
            try
            {
                if (_closingAppInProgress)
                {
                    return;
                }
                _closingAppInProgress = true;
                // Subscribers are notified before either installation path, while the application
                // is still running.
                OnBeforeApplicationShutdown?.Invoke();
                if (_autoCompleteInProgress)
                {
                    // The auto-complete path hands the download location and setup name to the
                    // service client singleton.
                    RaServiceClient.Instance.UpdateAndStartAsUser(sourceUrl, setupName);
                }
                else
                {
                    // The interactive path goes through the app installer instead, with the setup
                    // link, the file name and the listed command-line arguments.
                    var parameters = new InstallAppParametersExt
                    {
                        LinkToSetup = sourceUrl,
                        SetupFileName = setupName,
                        CLIParameters = "/a",
                        WithAutoUpdateGui = true
                    };

                    // The installer calls this delegate to close the app. It first marks the
                    // shutdown as part of an installation in the shared AppState, then shuts down
                    // the WPF application.
                    GalroLio.Common.AppInstaller.CloseAppDelegate closeDelegate = delegate ()
                    {
                        GalroLio.Common.AppState.Instance.AppShutdownInInstallationContextInProgress = true;
                        Application.Current.Shutdown();
                    };

                    new GalroLio.Common.AppInstaller().UpdateAsync(closeDelegate, parameters);
                }
            }
            catch (Exception ex)
            {
                // Any failure while starting the install is logged and swallowed;
                // _closingAppInProgress stays true, so later calls still return early.
                Logger.Error("CheckNewVersionVM.Install", ex);
            }
        }

        #endregion
    }
}
