/*
 * View model for activating a paid (Pro) license using an email address and a license key.
 * DoOperation first checks the email, the key and the hardware ID on the calling thread. Any
 * failed check shows a warning and stops before the busy flag is set. Activation then runs on a
 * background task. Two mutually exclusive continuations report the outcome on the UI thread and
 * clear OperationIsInProgress. On success, IsActivated is set and OnClosed is raised, and the
 * owner's Closed handler reacts to that.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using GalroLio.CorpServices;
using GalroLio.CorpServices.Activation;
using GalroLio.CommonHelpers;

namespace GalroLio.Wpf.ViewModel.Activation
{
    [Obfuscation()]
    public class LicenseActivationControlVM : BaseActivationControlVM
    {
        private const string ClsName = "LicenseActivationControlVM";

        protected override ActivationTypeEnum GetActivationType()
        {
            // Marks this control as the Pro path, matching the Pro choice in the activation type
            // list.
            return ActivationTypeEnum.Pro;
        }

        public override string GetEnterCodeDescriptionText()
        {
            return Properties.Resources.strLicensing_EnterCodeStartFreeware;
        }

        public override string GetEnterEmailDescriptionText()
        {
            return Properties.Resources.strLicensing_EnterEmailAndLicenseKeyAndClickActivate;
        }

        /// <summary>
        /// The checks run in a fixed order: email, then license key, then hardware ID. The user
        /// sees only the first problem found.
        /// </summary>
        public override void DoOperation()
        {
            var procName = ClsName + ".DoOperation";

            string resultMsg;

            if (!IsEmailOk(out resultMsg))
            {
                ShowMessageBox(new MessageBoxParameters { MessageText = resultMsg, Caption = Title, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Warning });
                return;
            }

            if (!IsLicenseKeyOk(out resultMsg))
            {
                ShowMessageBox(new MessageBoxParameters { MessageText = resultMsg, Caption = Title, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Warning });
                return;
            }

            // An empty or null hardware ID stops activation. The user gets the support address
            // formatted into the message.
            if (string.IsNullOrEmpty(HardwareId.GetValue()))
            {
                Logger.Error(procName + ": missing environment details");
                ShowMessageBox(new MessageBoxParameters { 
                    MessageText = string.Format(Properties.Resources.strLicensing_ErrorOnGettingEnvironmentDetails, Common.RaLicense.Instance.GetSupportEmail()),
                    Caption = Title, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Warning });
                return;
            }

            OperationIsInProgress = true;
            
            // This must run on the UI thread. Both continuations below are posted back through
            // this scheduler so they can touch bound properties and show dialogs.
            var uiTask = TaskScheduler.FromCurrentSynchronizationContext();

            var backgroundTask = Task.Factory.StartNew(() =>
            {
                string sOutMessage;
                // This blocking licensing call runs off the UI thread. Its outcome and its message
                // text are packed into a tuple for the continuation.
                var isActivated = Common.RaLicense.Instance.ActivateLicense(Email, LicenseKey, out sOutMessage);
                return new Tuple<bool, string>(isActivated, sOutMessage);
            });

            // NotOnFaulted and OnlyOnFaulted split the outcomes, so a normal result and an
            // exception never both produce a dialog.
            backgroundTask.ContinueWith(t =>
            {
                if (t.Result.Item1)
                {
                    Logger.Info(procName + ": activated");
                    ShowMessageBox(new MessageBoxParameters { MessageText = t.Result.Item2, Caption = Title, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Information,

                        ActionOnClose = b =>
                        {
                            // On success, the busy flag stays set until the user dismisses the
                            // message. This keeps the form locked until then, and only afterwards
                            // is the owner told the control closed.
                            OperationIsInProgress = false;
                            IsActivated = true;
                            OnClosed();
                        }
                    });
                }
                else
                {
                    Logger.Error(procName + ": " + t.Result.Item2);
                    // The licensing layer's own message is shown as is, and the form is unlocked
                    // so the user can correct the input and retry.
                    ShowMessageBox(new MessageBoxParameters { MessageText = t.Result.Item2, Caption = Title, MessageBoxButton = MessageBoxButton.OK, 
                        MessageBoxImage = MessageBoxImage.Error });
                    OperationIsInProgress = false;
                }
            }, CancellationToken.None, TaskContinuationOptions.NotOnFaulted, uiTask);

            backgroundTask.ContinueWith(t =>
            {
                var sExMsg = Properties.Resources.strLicensing_FailedActivateLicense;
                if (t.Exception != null)
                {
                    // Task.Exception wraps the real error in an AggregateException, so the inner
                    // message is preferred for the log.
                    sExMsg = t.Exception.InnerException == null ? t.Exception.Message : t.Exception.InnerException.Message;
                }

                Logger.Error(procName + ": " + sExMsg);
                // The user sees the generic failure text with the support email, not the exception
                // detail that was logged.
                ShowMessageBox(new MessageBoxParameters {
                    MessageText = string.Format(Properties.Resources.strLicensing_FailedActivateLicense, Common.RaLicense.Instance.GetSupportEmail()), 
                    Caption = Title, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Error });
                OperationIsInProgress = false;
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, uiTask);
        }

        public override string Title
        {
            get { return Properties.Resources.strActivateLicenseDialog_Title; }
        }

        public override string OkButtonText
        {
            get { return Properties.Resources.btnActivateLicense_Text; }
        }
    }
}
