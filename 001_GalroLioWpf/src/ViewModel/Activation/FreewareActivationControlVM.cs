/*
 * Freeware variant of the activation dialog. It validates either the e-mail or the trial code,
 * checks that a hardware id is available, and then runs the freeware activation request on a
 * background task. Two continuations scheduled on the UI thread handle the outcome. One handles a
 * completed task: success closes the dialog as activated, and failure shows the returned message.
 * The other handles a faulted task and shows a generic request-failed message.
 * OperationIsInProgress stays true from the start of the request until one of them runs, which
 * keeps OK disabled.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using GalroLio.Common;
using GalroLio.CorpServices.Activation;
using GalroLio.CorpServices;
using GalroLio.Wpf.Properties;

#pragma warning disable CS0436 // Type conflicts with imported type

namespace GalroLio.Wpf.ViewModel.Activation
{
    /// <summary>
    /// Класс представления функционала активации для программы фривера
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = false, ApplyToMembers = false)]
    public class FreewareActivationControlVM : BaseActivationControlVM
    {
        #region
        private const string ClsName = nameof(FreewareActivationControlVM);

        /// <summary>
        /// Fixes the activation type to Free and supplies the freeware description texts used when
        /// the input mode toggles.
        /// </summary>
        protected override ActivationTypeEnum GetActivationType()
        {
            return ActivationTypeEnum.Free;
        }

        public override string GetEnterCodeDescriptionText()
        {
            return Resources.strLicensing_EnterCodeStartFreeware;
        }

        public override string GetEnterEmailDescriptionText()
        {
            return Resources.strLicensing_EnterEmailClickStartFreeware;
        }

        public override void DoOperation()
        {
            const string procName = nameof(FreewareActivationControlVM) + ".DoOperation";

            string errorMessage;
            // Trial-code mode only checks that a code is present; e-mail mode checks both presence
            // and format.
            if (UseTrialActivationCode)
            {
                if (!IsTrialActivationCodeOk(out errorMessage))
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
            }
            else
            {
                if (!IsEmailOk(out errorMessage))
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
            }

            // An empty hardware id stops the activation before any request is sent.
            string machineId = HardwareId.GetValue();

            if (string.IsNullOrEmpty(machineId))
            {
                Logger.Error(procName + ": missing environment details");
                ShowMessageBox(new MessageBoxParameters
                {
                    MessageText = string.Format(Resources.strLicensing_ErrorOnGettingEnvironmentDetails, ((AbstractLicenseActivation)RaLicense.Instance).GetSupportEmail()),
                    Caption = Title,
                    MessageBoxButton = MessageBoxButton.OK,
                    MessageBoxImage = MessageBoxImage.Exclamation
                });
                return;
            }

            OperationIsInProgress = true;
            // The trial code is read here and captured for the task, while Email is read inside
            // the task when it runs.
            string freewareTrialActivationCode = UseTrialActivationCode ? TrialActivationCode : string.Empty;
            // Captures the current synchronization context so the continuations can update bound
            // properties and show message boxes. This line must therefore run on the UI thread.
            var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            Func<Tuple<bool, string>> activateFreeware = () =>
            {
                var activationParameters = new ActivationParameters
                {
                    Email = Email,
                    ProductId = ((AbstractLicenseActivation)RaLicense.Instance).GetFreewareProductId(),
                    TrialActivationCode = freewareTrialActivationCode,
                    IsFreeware = true,
                    ShowThanksForActivation = true
                };
                
                // Returns the success flag together with the message the activation call left in
                // OutMessage.
                return new Tuple<bool, string>(((BaseLicenseActivation)RaLicense.Instance).ActivateFreeware(activationParameters), activationParameters.OutMessage);
            };

            var task = Task.Factory.StartNew(activateFreeware);

            // Runs unless the task faulted. True logs, sets IsActivated and closes the dialog;
            // false shows Item2 and re-enables OK.
            task.ContinueWith(t =>
            {
                if (t.Result.Item1)
                {
                    Logger.Info(procName + ": activated");
                    OperationIsInProgress = false;
                    IsActivated = true;
                    OnClosed();
                    
                }
                else
                {
                    ShowMessageBox(new MessageBoxParameters
                    {
                        MessageText = t.Result.Item2,
                        Caption = Title,
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Error
                    });
                    OperationIsInProgress = false;
                }
            }, System.Threading.CancellationToken.None, TaskContinuationOptions.NotOnFaulted, uiScheduler);

            // Runs only on a fault. The inner exception's message, or the aggregate's own message,
            // is logged, while the user sees the request-failed text with the support address.
            task.ContinueWith(t =>
            {
                string errorMessage2 = Resources.strLicensing_FailedActivateTrial;
                if (t.Exception != null)
                {
                    errorMessage2 = t.Exception.InnerException == null ? t.Exception.Message : t.Exception.InnerException.Message;
                }
                Logger.Error(procName + ": " + errorMessage2);
                ShowMessageBox(new MessageBoxParameters
                {
                    MessageText = string.Format(Resources.strLicensing_FreewareRequestFailed,
                                                                        ((AbstractLicenseActivation)RaLicense.Instance).GetSupportEmail()),
                    Caption = Title,
                    MessageBoxButton = MessageBoxButton.OK,
                    MessageBoxImage = MessageBoxImage.Error
                });
                OperationIsInProgress = false;
            }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
        }
        #endregion
        #region ctor

        /// <summary>
        /// Same title and OK text as the base, with the purchase button hidden.
        /// </summary>
        public override string Title => Resources.strStartFreewareDialog_Title;

        public override string OkButtonText => Resources.btnStartFreeware_Text;

        public override Visibility ExtraButtonVisibility => Visibility.Collapsed;

        public FreewareActivationControlVM() : base()
        {
        }

        #endregion
    }
}
