/*
 * Drives the diagnostic dialog: the OK button sends a diagnostic report to support and the extra
 * button saves the report attachments to a zip file the user picks. Another command opens the log
 * folder, and Cancel closes the dialog. Send and save run asynchronously through the feedback
 * helper; while they run, OperationInProgress disables both buttons, shows a wait cursor and,
 * during a send, changes the OK text. Their continuations switch back through
 * WpfHelper.InvokeMethod, clear the flag and then close or report. Cancel during an operation asks
 * the helper to cancel instead of closing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;
using GalroLio.CommonHelpers;
using GalroLio.Common;
using GalroLio.CorpServices.Feedback;
using GalroLio.Log;
using GalroLio.WinApi;
using static GalroLio.WinApi.WinApiDialogs;

namespace GalroLio.Wpf.ViewModel
{
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class DiagnosticControlVM : DialogWindowVM
    {
        private const string ClsName = "DiagnosticControlVM";

        private readonly RaFeedbackHelper _feedbackHelper = new RaFeedbackHelper();

        /// <summary>
        /// True for a send and false for a save; only OkButtonText reads it, so the sending text
        /// appears only while a send runs.
        /// </summary>
        private bool _sendButSave;

        public bool OperationInProgress
        {
            get
            {
                return _operationInProgress;
            }
            set
            {
                _operationInProgress = value;
                var wnd = ResolveWindow();
                if (wnd != null)
                {
                    WpfHelper.InvokeMethod(()=>{wnd.Cursor = value ? Cursors.Wait :Cursors.Arrow;}, false);
                }
                OnPropertyChanged("OperationInProgress");
                // OkButtonText depends on the flag, so its binding is refreshed too.
                OnPropertyChanged("OkButtonText");
            }
        }

        public override string Title
        {
            get { return Wpf.Properties.Resources.strDiagnostic_Title; }
        }

        public override ResizeMode ResizeMode
        {
            get { return ResizeMode.NoResize; }
        }

        public override bool IsFullScreen
        {
            get { return true; }
        }

        public override Visibility BottomPanelVisibility
        {
            get { return Visibility.Visible;}
        }

        public override Visibility OkButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override string OkButtonText
        {
            // For example, while saving the flag is set but _sendButSave is false, so the button
            // still reads as send; only a running send shows the in-progress text.
            get { return !_operationInProgress || !_sendButSave ? Wpf.Properties.Resources.btnSendToSupport_Text : Wpf.Properties.Resources.strSendingInProgress; }
        }

        public override Visibility CancelButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override string CancelButtonSharedSizeGroup
        {
            get { return "custom"; }
        }

        public override Visibility ExtraButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override string ExtraButtonText
        {
            get { return Wpf.Properties.Resources.btnSaveDiagnosticLogs_Text; }
        }

        public CustomCommand OpenLogFolderCommand { get; private set; }

        public DiagnosticControlVM()
        {
            DialogMargin = new Thickness(15);
            WindowStyle = WindowStyle.None;

            OpenLogFolderCommand = new CustomCommand(OpenLogFolder);

            // Both buttons are disabled while either operation runs, and each handler also returns
            // early in that case.
            OkButtonCommand = new CustomCommand(new CustomCommandParameters {
                ExecuteMethod = SendToSupport,
                CanExecuteMethod = parameter => { return !OperationInProgress; }
            });

            ExtraButtonCommand = new CustomCommand(new CustomCommandParameters {
                ExecuteMethod = SaveDiagnosticLogs,
                CanExecuteMethod = parameter => { return !OperationInProgress; }
            });

            CancelButtonCommand = new CustomCommand(CloseWindow);

            var editObject = new DiagnosticVM {IsDescriptionRequired = false};

            var storedUserEmail = RaConfig.Instance.GetUserEMail();
            // With a stored email and a licensed, trial or freeware state, the email is shown but
            // locked; otherwise it stays editable and its label marks it as required.
            if (!string.IsNullOrEmpty(storedUserEmail) && (RaLicense.Instance.IsLicensed || RaLicense.Instance.IsTrial || RaLicense.Instance.IsFreeWare))
            {
                editObject.UserEmail = storedUserEmail;
                editObject.UserEmailIsEnabled = false;
                editObject.UserEmailLabel = Wpf.Properties.Resources.lblEmail_Text;
            }
            else
            {
                editObject.UserEmail = storedUserEmail;
                editObject.UserEmailLabel = Wpf.Properties.Resources.lblEmailRequired_Text;
            }
              
            // Edits go through a proxy in edit mode; SendToSupport commits them with EndEdit only
            // after validation passes.
            EditObject = new DiagnosticVMProxy(editObject);
            EditObject.BeginEdit();
        }

        private void SaveDiagnosticLogs(object unused)
        {
            if (OperationInProgress)
            {
                return;
            }

            const string procName = "DiagnosticControlVM.SaveDiagnosticLogs";
            try
            {
                var dialogParams = new CommonDialogParameters
                {
                    HWndOwner = Handle,
                    DialogTitle = Wpf.Properties.Resources.btnSaveDiagnosticLogs_Text,
                    DefFileName = "ConnectData",
                    DefExt = "zip",
                    Filter = "Zip files(*.zip)|*.zip|",
                    Flags = WinApiDialogs.SaveFileDialogDefaultFlags(),
                    InitialDir = CommonOsObjects.FileSystem.GetUserKnownFolder(KnownFolder.Downloads)
                };

                // Nothing happens if the user dismisses the save dialog.
                if (WinApiDialogs.SaveFileDialog(dialogParams))
                {
                    _sendButSave = false;
                    OperationInProgress = true;
                    _feedbackHelper.SaveReportAttachmentsAsync(dialogParams.FirstSelectedFullFileName)
                    .ContinueWith(t =>
                    {
                        if (t.Exception != null) {
                            // A failed save is logged, but the continuation below still closes the
                            // dialog.
                            Logger.Error(procName, t.Exception.InnerException);
                        }

                        WpfHelper.InvokeMethod(()=> 
		                {
                            // The flag has to be cleared before CloseWindow, which would otherwise
                            // cancel instead of closing.
                            OperationInProgress = false;
                            CloseWindow(null);
		                }, false);
                    });
                }
            }
            catch (Exception e)
            {
                // Re-enables the buttons if the dialog or starting the save throws.
                OperationInProgress = false;
                Logger.Error(procName, e);
            }
        }

        private void SendToSupport(object unused)
        {
            if (OperationInProgress)
            {
                return;
            }
            // The flag is raised before validation, so it has to be cleared again on every path
            // that does not reach the asynchronous send.
            _sendButSave = true;
            OperationInProgress = true;

            const string procName = "DiagnosticControlVM.SendToSupport";
            try
            {
                EditObject.Validate();

                // Invalid input shows the errors and leaves the edit open for correction.
                if (EditObject.HasErrors)
                {
                    OperationInProgress = false;
                    ShowMessageBox(new MessageBoxParameters { OwnerWindow = OwnerWindow, Caption = Title ,
                        MessageText = EditObject.Error,
                        MessageBoxButton = WpfCaption.MsgBoxButtons.Ok, MessageBoxImage = WpfCaption.MsgBoxImage.Error
                    });
                    return;
                }

                EditObject.EndEdit();

                // The proxy was built around a DiagnosticVM in the constructor, so the cast holds.
                var userDefinedFeedbackConfig = ((DiagnosticVM)EditObject.ProxiedObject).GetFeedbackConfig();

                _feedbackHelper.SendReportAsync(userDefinedFeedbackConfig)
                .ContinueWith(t =>
                {
                    WpfHelper.InvokeMethod(()=>
 		            {
                        OperationInProgress = false;
                        var isError = false;
                        // An exception or a Failure result counts as an error, Cancelled closes
                        // the dialog silently, and any other result counts as success.
                        if (t.Exception != null)
                        {
                            Logger.Error(procName, t.Exception.InnerException);
                            isError = true;
                        }
                        else if (t.Result == FeedbackHelperBase.SendReportResult.Cancelled)
                        {
                            CloseWindow(null);
                            return;
                        }
                        else if (t.Result == FeedbackHelperBase.SendReportResult.Failure)
                        {
                            isError = true;
                        }

                        Logger.Notice($"Diagnostic completed: {!isError}");

                        ShowMessageBox(new MessageBoxParameters{ 
                            MessageText = isError ? Wpf.Properties.Resources.strFailedToSendDiagnosticReport :  Wpf.Properties.Resources.strThankYouForFeedback,
                            Caption = Title,
                            MessageBoxButton = WpfCaption.MsgBoxButtons.Ok,
                            MessageBoxImage = isError? WpfCaption.MsgBoxImage.Error: WpfCaption.MsgBoxImage.Information,
                            OwnerWindow = OwnerWindow,
                            ActionOnClose = (parameter) =>
                            {
                                // After success the dialog closes once the message box is
                                // dismissed; after an error it stays open so the user can try
                                // again.
                                if (!isError)
                                {
                                    CloseWindow(null);
                                }
                            }
                        });
                    }, false);
                });
            }
            catch (Exception e)
            {
                OperationInProgress = false;
                Logger.Error(procName, e);
            }
        }

        private void OpenLogFolder(object unused)
        {
            // Opens the folder that holds the current log file; if that file does not exist, the
            // command does nothing.
            var fileInfo = new FileInfo(AppLog.Instance.FileFullName);
            if (!fileInfo.Exists || fileInfo.Directory == null)
            {
                return;
            }

            // With shell execute, starting a directory path opens it in the shell's default
            // handler for folders.
            var startInfo = new ProcessStartInfo
            {
                FileName = fileInfo.Directory.FullName,
                UseShellExecute = true,
            };

            try
            {
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                // A failure to start is shown to the user rather than logged.
                ShowMessageBox(new MessageBoxParameters
                {
                    OwnerWindow = OwnerWindow,
                    MessageText = e.Message,
                    Caption = Title,
                    MessageBoxButton = WpfCaption.MsgBoxButtons.Ok,
                    MessageBoxImage = WpfCaption.MsgBoxImage.Error
                });
            }
        }

        private void CloseWindow(object unused)
        {
            try
            {
                // During an operation this only asks the helper to cancel, and the dialog is
                // closed later by that operation's continuation. A save's continuation always
                // closes it; a send's closes it when the result is Cancelled.
                if (OperationInProgress)
                {
                    _feedbackHelper.Cancel();
                    return;
                }

                // When an owner window view model is set, OnClosed is called instead of closing a
                // window directly.
                if (OwnerWindowVM != null)
                {
                    OnClosed();
                }
                else
                {
                    OwnerWindow?.Close();
                }
            }
            catch (Exception e)
            {
                Logger.Error("DiagnosticControlVM.CloseWindow", e);
            }
        }

        private Window ResolveWindow()
        {
            // Same precedence as CloseWindow: the owner view model's window if there is one, else
            // the dialog's own window.
            return OwnerWindowVM != null ? OwnerWindowVM.OwnerWindow : OwnerWindow;
        }

        private bool _operationInProgress;
    }
}
