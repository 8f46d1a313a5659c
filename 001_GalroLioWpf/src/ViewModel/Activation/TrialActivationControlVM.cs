/*
 * View model for starting a trial, either from an email address or from a trial activation code,
 * chosen by UseTrialActivationCode. DoOperation checks the chosen input and the hardware ID on the
 * calling thread. It then calls ActivateTrial on a background task and reports the outcome through
 * two mutually exclusive continuations on the UI thread. Success sets IsActivated and raises
 * OnClosed right away, which the selection dialog treats as a reason to close.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using GalroLio.Wpf.Controls.Activation;
using GalroLio.Common;
using GalroLio.CorpServices;
using GalroLio.CorpServices.Activation;
using GalroLio.CommonHelpers;

namespace GalroLio.Wpf.ViewModel.Activation
{
    [Obfuscation()]
    public class TrialActivationControlVM : BaseActivationControlVM
    {
        /// <summary>
        /// Prefix for the log messages written by DoOperation.
        /// </summary>
        private const string ClsName = "LicenseActivationControlVM";

        protected override ActivationTypeEnum GetActivationType()
        {
            return ActivationTypeEnum.Trial;
        }

        public override string GetEnterCodeDescriptionText()
        {
            return Properties.Resources.strLicensing_EnterCodeStartTrial;
        }
        public override string GetEnterEmailDescriptionText()
        {
            return Properties.Resources.strLicensing_EnterEmailClickStartTrial;
        }

        public override void DoOperation()
        {
            var procName = ClsName + ".DoOperation";

            string resultMsg;

            // Only one input is checked. With a code the email is not checked, and without a code
            // the code is not checked.
            if (UseTrialActivationCode)
            {
                if (!IsTrialActivationCodeOk(out resultMsg))
                {
                    ShowMessageBox(new MessageBoxParameters { MessageText = resultMsg, Caption = Title, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Warning });
                    return;
                }
            }
            else
            {
                if (!IsEmailOk(out resultMsg))
                {
                    ShowMessageBox(new MessageBoxParameters { MessageText = resultMsg, Caption = Title, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Warning });
                    return;
                }
            }


            // The hardware ID check runs after the input check, so input errors are reported
            // first.
            if (string.IsNullOrEmpty(HardwareId.GetValue()))
            {
                Logger.Error(procName + ": missing environment details");
                ShowMessageBox(new MessageBoxParameters
                {
                    MessageText = string.Format(Properties.Resources.strLicensing_ErrorOnGettingEnvironmentDetails, Common.RaLicense.Instance.GetSupportEmail()),
                    Caption = Title, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Warning
                });
                return;
            }

            // The busy flag is set only after all checks pass, so early returns leave the form
            // usable.
            OperationIsInProgress = true;
            // The code is captured here on the UI thread. When no code is used, an empty string is
            // sent.
            var activationCode = UseTrialActivationCode ? TrialActivationCode : string.Empty;

            var uiTask = TaskScheduler.FromCurrentSynchronizationContext();

            var backgroundTask = Task.Factory.StartNew(() =>
            {
                // This parameter object is both input and output: ActivateTrial fills OutMessage,
                // which is read after the call returns.
                var acProps = new ActivationParameters
                {
                    Email = Email,
                    TrialActivationCode = activationCode,
                    ProductId = Common.RaLicense.Instance.GetProductId(),
                    ShowThanksForActivation = true
                };

                var isActivated = Common.RaLicense.Instance.ActivateTrial(acProps);
                return new Tuple<bool, string>(isActivated, acProps.OutMessage);
            });
            
            // The NotOnFaulted and OnlyOnFaulted continuations are mutually exclusive, so at most
            // one dialog appears per attempt.
            backgroundTask.ContinueWith(t =>
            {
                // Unlike license activation, success shows no message box here. The flag is
                // cleared and the owner is told to close immediately.
                if (t.Result.Item1)
                {
                    Logger.Info(procName + ": activated");
                    OperationIsInProgress = false;
                    IsActivated = true;
                    OnClosed();
                }
                else
                {
                    // A non-exception failure shows the licensing layer's message and unlocks the
                    // form for another try.
                    ShowMessageBox(new MessageBoxParameters { MessageText = t.Result.Item2, Caption = Title, 
                        MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Error });
                    OperationIsInProgress = false;
                }
            }, CancellationToken.None, TaskContinuationOptions.NotOnFaulted, uiTask);

            //// Failure in UI thread
            backgroundTask.ContinueWith(t =>
            {
                // The resource text is only a fallback for the log. An exception message,
                // preferably the inner one from the AggregateException, replaces it.
                var sExMsg = Properties.Resources.strLicensing_FailedActivateTrial;
                if (t.Exception != null)
                {
                    sExMsg = t.Exception.InnerException == null ? t.Exception.Message : t.Exception.InnerException.Message;
                }

                Logger.Error(procName + ": " + sExMsg);
                // The user sees the trial-request failure text formatted with the support email,
                // not the logged exception detail.
                ShowMessageBox(new MessageBoxParameters
                {
                    MessageText = string.Format(Properties.Resources.strLicensing_TrialRequestFailed, Common.RaLicense.Instance.GetSupportEmail()),
                    Caption = Title, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Error
                });
                OperationIsInProgress = false;
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, uiTask);
        }

        public override string Title
        {
            get { return Properties.Resources.strRequestTrialDialog_Title; }
        }

        public override string OkButtonText
        {
            get { return Properties.Resources.btnStartTrial_Text; }
        }
    }

}
