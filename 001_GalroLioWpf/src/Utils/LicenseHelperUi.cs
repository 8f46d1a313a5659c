/*
 * Chooses and prepares the licensing UserControl, using state from the RaLicense.Instance
 * singleton. Both public entry points return either a plain SelectActivationControl or one whose
 * view model is switched into continue-trial mode. In that mode, the activation entry at index 1
 * gets a title and description that CheckTrial derives from the current trial status. CheckTrial
 * also sets the Checked and Enabled flags of the Free and Trial entries, and for a hardware-id
 * error it shows a message box first. GetInitialLicenseDialog can return null when no dialog is
 * needed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using GalroLio.Common;
using GalroLio.CorpServices.Activation;
using GalroLio.Wpf.Controls.Activation;
using GalroLio.Wpf.Properties;
using GalroLio.Wpf.ViewModel.Activation;
using TorbeRo.Shared;
using UserControl = System.Windows.Controls.UserControl;

namespace GalroLio.Wpf.Utils
{
    public class LicenseHelperUi
    {
        private const string ClsName = "LicenseHelperUi";

        /// <summary>
        /// Builds a new control on every call; callers cast its DataContext to
        /// SelectActivationControlVM.
        /// </summary>
        private static SelectActivationControl GetSelectActivationDialog(List<string> editions = null)
        {
            var activation = new SelectActivationControl();

            return activation;
        }

        private static SelectActivationControl GetContinueTrialDialog()
        {
            var dialog = GetSelectActivationDialog();
            // The direct cast throws InvalidCastException if the control's DataContext is any
            // other type.
            SelectActivationControlVM vm = (SelectActivationControlVM)dialog.DataContext;

            // update texts in case of trial
            vm.ContinueTrialMode = true;

            // Besides returning the texts, CheckTrial changes the Checked and Enabled flags of
            // entries in this same collection.
            var texts = CheckTrial(vm.ActivationTypes);
            // Title is replaced only when a text was produced, but Description is assigned in
            // every case, so a status outside CheckTrial's cases keeps the title and sets the
            // description to null.
            if (!string.IsNullOrEmpty(texts.RadioButtonText))
            {
                // Index 1 is fixed, so the collection needs at least two entries or this throws
                // ArgumentOutOfRangeException.
                vm.ActivationTypes[1].Title = texts.RadioButtonText;
            }

            vm.ActivationTypes[1].Description = texts.DescriptionText;

            return dialog;
        }

        /// <summary>
        /// Both properties start as null; CheckTrial fills only the ones its matching case sets.
        /// </summary>
        private struct ContinueTrialTexts
        {
            public string RadioButtonText { get; set; }
            public string DescriptionText { get; set; }
        }

        // annotate texts in activation dialog according to trial status
        private static ContinueTrialTexts CheckTrial(ActivationTypeCollectionVM activationTypes)
        {
            // If the status matches no case (for example NotExists), the caller gets both texts as
            // null.
            ContinueTrialTexts texts = new();

            // This is a second trial-status query, separate from the one the public entry points
            // make before calling in here.
            TrialCheckStatus status = RaLicense.Instance.GetTrialStatus();

            Logger.Notice($"{ClsName}.CheckTrial: {status}");

            switch (status)
            {
                case TrialCheckStatus.OK:
                    // Looks up the edition whose Id equals the licensed product id. The display
                    // name is used only when that edition exists and has a non-empty ProductName;
                    // otherwise the generic free label is used.
                    BaseProductEdition? edition = RaLicense.Instance.SupportedProductEditions.FirstOrDefault(p => p.Id == RaLicense.Instance.LicenseProductId);
                    string prodName =
                        edition != null && !string.IsNullOrEmpty(edition.ProductName) ? edition.DisplayName : Resources.strLicensing_Free;
                    
                    texts.RadioButtonText = Resources.strLicensing_ContinueTrial;
                    // The product name and the remaining trial days are passed as the two format
                    // arguments.
                    texts.DescriptionText = string.Format(Resources.strLicensing_ContinueUsingFreeTrial, prodName,
                        RaLicense.Instance.TrialDaysLeft());
                    
                    // First throws InvalidOperationException when no Free or Trial entry exists;
                    // here Trial becomes the preselected option.
                    activationTypes.First(a => a.ActivationType == ActivationTypeEnum.Free).Checked = false;
                    activationTypes.First(a => a.ActivationType == ActivationTypeEnum.Trial).Checked = true;
                    break;

                case TrialCheckStatus.Failed:
                    texts.RadioButtonText = GalroLio.Common.RaLicense.PreventActivationFree
                        ? GalroLio.Common.RaLicense.ActivationFreeAlternative
                        : Resources.strLicensing_ContinueFreeware;
                    texts.DescriptionText = Resources.strLicensing_LicenseCheckFailed;
                    activationTypes.First(a => a.ActivationType == ActivationTypeEnum.Free).Checked = !GalroLio.Common.RaLicense.PreventActivationFree;
                    activationTypes.First(a => a.ActivationType == ActivationTypeEnum.Trial).Checked = false;
                    // Disabling Trial after a failed check keeps the user from selecting it,
                    // leaving Free or the alternative as the choice.
                    activationTypes.First(a => a.ActivationType == ActivationTypeEnum.Trial).Enabled = false;
                    break;

                case TrialCheckStatus.Expired:
                    texts.RadioButtonText = RaLicense.PreventActivationFree
                        ? RaLicense.ActivationFreeAlternative
                        : Resources.strLicensing_ContinueFreeware;
                    texts.DescriptionText = Resources.strLicensing_TrialPeriodExpired;
                    activationTypes.First(a => a.ActivationType == ActivationTypeEnum.Free).Checked = !RaLicense.PreventActivationFree;
                    activationTypes.First(a => a.ActivationType == ActivationTypeEnum.Trial).Checked = false;
                    activationTypes.First(a => a.ActivationType == ActivationTypeEnum.Trial).Enabled = false;
                    break;

                // Shows the support address in a message box, then falls into the Expired case, so
                // the resulting texts and flags match an expired trial.
                case TrialCheckStatus.HIDError:
                    MessageBox.Show(string.Format(Resources.strLicensing_ErrorOccurredOnGettingLicense,
                        RaLicense.Instance.GetSupportEmail()));
                    goto case TrialCheckStatus.Expired;
            }

            return texts;
        }

        /// <summary>
        /// Returns null when the product is licensed or freeware, meaning no dialog is needed. Any
        /// trial status other than NotExists, including Failed, Expired and HIDError, gives the
        /// continue-trial dialog; NotExists gives the plain selection dialog.
        /// </summary>
        public static UserControl GetInitialLicenseDialog()
        {
            if (RaLicense.Instance.IsLicensed || RaLicense.Instance.IsFreeWare)
            {
                return null;
            }

            if (RaLicense.Instance.GetTrialStatus() != TrialCheckStatus.NotExists)
            {
                return GetContinueTrialDialog();
            }

            return LicenseHelperUi.GetSelectActivationDialog();
        }

        /// <summary>
        /// Unlike the initial check, this never returns null: only a non-freeware trial gets the
        /// continue-trial dialog, and every other state gets the plain selection dialog.
        /// </summary>
        public static UserControl GetManageLicenseDialog()
        {
            if (RaLicense.Instance.IsTrial && RaLicense.Instance.IsFreeWare == false)
            {
                return GetContinueTrialDialog();
            }

            return LicenseHelperUi.GetSelectActivationDialog();
        }
    }
}
