using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using TorbeRo.Shared.DynamicProxies;
using TorbeRo.Shared.WPF;
using GalroLio.Wpf.Controls.Options;
using GalroLio.Wpf.Properties;
using GalroLio.Wpf.ViewModel.Attributes;

namespace GalroLio.Wpf.ViewModel.Options
{
    [Obfuscation(Feature = "base64-encryption_strings", Exclude = false, StripAfterObfuscation = true)]
    public class PasswordUtils
    {
        private const string ClsName = "PasswordUtils";

        /// <summary>
        /// passwordFields must hold three member names in this order: the password, its enabled
        /// flag and the button text. When withCheck parses as true and a password already exists,
        /// no dialog opens.
        /// </summary>
        public static void ChangePassword(DialogWindowVM ownerVm, object withCheck, int passwordMaxLength, List<string> passwordFields, EventHandler onPasswordChanged = null)
        {
            try
            {
                string password = null;
                object obj;
                if (ownerVm.EditObject.TryGetMember(passwordFields[0], out obj))
                {
                    password = obj == null ? null : obj.ToString();
                }

                bool withCheckSet = false;
                if (withCheck != null)
                {
                    // Text that is not "true" or "false" fails to parse and leaves withCheckSet false, so
                    // the dialog opens.
                    Boolean.TryParse(withCheck.ToString(), out withCheckSet);
                }

                if (withCheckSet && !String.IsNullOrEmpty(password))
                    return;

                var editVm = new CreatePasswordVM(password, passwordMaxLength);
                var uc = new CreatePasswordControl(editVm);
                editVm.Closed += (sender, e) =>
                {
                    bool okSelected = false;
                    string editedPassword = null;
                    // OK takes the edited password. Cancelling with no existing password still
                    // writes a null password, so the flag and button text are reset. Cancelling
                    // with an existing password leaves all three members untouched.
                    if (editVm.DialogResult.HasValue &&
                        editVm.DialogResult.Value == true)
                    {
                        okSelected = true;
                        editedPassword = editVm.Password;
                    }
                    else if (String.IsNullOrEmpty(password))
                    {
                        okSelected = true;
                    }
                    if (okSelected)
                    {
                        ownerVm.EditObject.TrySetMember(passwordFields[0], editedPassword);
                        ownerVm.EditObject.TrySetMember(passwordFields[1], EvalPasswordEnabled(editedPassword));
                        ownerVm.EditObject.TrySetMember(passwordFields[2], EvalChangePasswordCommandText(editedPassword));
                    }

                    // Raised on every close, including a cancel that changed nothing.
                    onPasswordChanged?.Invoke(ownerVm, EventArgs.Empty);
                };

                // Uses the owner's modal host when it has one. Otherwise it falls back to a
                // blocking BaseDialog.
                if (ownerVm.OwnerWindowVM is IModalControls ownerWindowVm)
                {
                    ownerWindowVm.ModalControls.Show(new ModalControlItem() { UserControl = uc });
                }
                else
                {
                    BaseDialog dialog = new BaseDialog { Owner = ownerVm.OwnerWindow, UserControl = uc };
                    dialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".ChangePassword", ex);
            }
        }

        /// <summary>
        /// Null and empty both count as no password.
        /// </summary>
        public static bool EvalPasswordEnabled(string password)
        {
            return !String.IsNullOrEmpty(password);
        }

        public static string EvalChangePasswordCommandText(string password)
        {
            return !String.IsNullOrEmpty(password) ? Resources.btnChangePassword_Text : Resources.btnSetPassword_Text;
        }
    }
}
