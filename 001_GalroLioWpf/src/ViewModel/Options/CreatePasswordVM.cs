/*
 * Backs a dialog that asks for a new password twice and closes with a true or false result. The OK
 * command checks the entries in order. At the first failure it shows a warning and keeps the
 * dialog open, and it closes with true only once every check passes; Cancel closes with false. The
 * regenerate command fills both fields with a generated password and reveals them, which satisfies
 * the match check. Closing goes through CloseControl, which sets DialogResult before either
 * notifying the owning view model or closing the owner window.
 */
using System.Windows;
using System.Windows.Input;
using TorbeRo.Shared.WPF;
using GalroLio.Common;
using GalroLio.Wpf.Properties;

namespace GalroLio.Wpf.ViewModel.Options
{
    [System.Reflection.Obfuscation]
    public sealed class CreatePasswordVM : DialogWindowVM
    {
        /// <summary>
        /// Kept from the constructor for comparison with CurrentPassword when the current-password
        /// check is active.
        /// </summary>
        private readonly string _savedCurrentPassword;
        public ICommand RegeneratePasswordCommand { get; set; }
        
        public CreatePasswordVM(string currentPassword, int passwordMaxLength) : base()
        {
            _savedCurrentPassword = currentPassword;
            Password = string.Empty;
            ConfirmPassword = string.Empty;
            PasswordMaxLength = passwordMaxLength;
            RegeneratePasswordCommand = new CustomCommand(RegeneratePassword);

            OkButtonCommand = new CustomCommand(
                parameter =>
                {
                    if (ShowCurrentPassword && !_savedCurrentPassword.Equals(CurrentPassword))
                    {
                        ShowMessageBox(new MessageBoxParameters
                        {
                            OwnerWindow = OwnerWindow,
                            MessageText = Resources.strCurrentPasswordDoNotMatch,
                            MessageBoxButton = MessageBoxButton.OK,
                            MessageBoxImage = MessageBoxImage.Warning
                        });
                        return;
                    }

                    // Mismatch is tested before emptiness, so two different entries report a
                    // mismatch even if one is blank. Two blank entries are equal and fall through
                    // to the empty check below.
                    if (!Password.Equals(ConfirmPassword))
                    {
                        ShowMessageBox(new MessageBoxParameters
                        {
                            OwnerWindow = OwnerWindow,
                            MessageText = Resources.strPasswordAndConfirmDoNotMatch,
                            MessageBoxButton = MessageBoxButton.OK,
                            MessageBoxImage = MessageBoxImage.Warning
                        });
                        return;
                    }

                    // Whitespace-only entries, such as three spaces, count as empty here even when
                    // both fields match.
                    if (string.IsNullOrWhiteSpace(Password) || string.IsNullOrWhiteSpace(ConfirmPassword))
                    {
                        ShowMessageBox(new MessageBoxParameters
                        {
                            OwnerWindow = OwnerWindow,
                            MessageText = Resources.strPasswordCannotBeEmpty,
                            MessageBoxButton = MessageBoxButton.OK,
                            MessageBoxImage = MessageBoxImage.Warning
                        });
                        return;
                    }

                    CloseControl(true);
                });

            CancelButtonCommand = new CustomCommand(
                parameter =>
                {
                    CloseControl(false);
                });
        }

        /// <summary>
        /// DialogResult is set first so that whatever handles the close can read the outcome. When
        /// an owning view model hosts the dialog, OnClosed hands the close to it; otherwise the
        /// owner window, if there is one, is closed directly.
        /// </summary>
        private void CloseControl(bool result)
        {
            DialogResult = result;

            if (OwnerWindowVM != null)
            {
                OnClosed();
            }
            else
            {
                OwnerWindow?.Close();
            }
        }

        public bool ShowCurrentPassword => false;

        private string _currentPassword;
        public string CurrentPassword
        {
            get => _currentPassword;
            set
            {
                _currentPassword = value;
                OnPropertyChanged(nameof(CurrentPassword));
            }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        private string _confirmPassword;
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                _confirmPassword = value;
                OnPropertyChanged(nameof(ConfirmPassword));
            }
        }

        private bool _passwordIsVisible = false;
        public bool PasswordIsVisible
        {
            get { return _passwordIsVisible; }
            set
            {
                _passwordIsVisible = value;
                OnPropertyChanged(nameof(PasswordIsVisible));
            }
        }

        private bool _confirmPasswordIsVisible = false;
        public bool ConfirmPasswordIsVisible
        {
            get => _confirmPasswordIsVisible;
            set
            {
                _confirmPasswordIsVisible = value;
                OnPropertyChanged(nameof(ConfirmPasswordIsVisible));
            }
        }

        /// <summary>
        /// Exposed with change notification for the view to bind; nothing in this class checks
        /// Password against it.
        /// </summary>
        private int _passwordMaxLength;
        public int PasswordMaxLength
        {
            get { return _passwordMaxLength; }
            set
            {
                _passwordMaxLength = value;
                OnPropertyChanged(nameof(PasswordMaxLength));
            }
        }

        /// <summary>
        /// Copies the new password into ConfirmPassword so the OK match check passes, and makes
        /// both fields visible so the user can read the generated value. The command parameter is
        /// ignored.
        /// </summary>
        private void RegeneratePassword(object emptyObject)
        {
            Password = RaCustomPassword.GenerateNew().Password;
            ConfirmPassword = Password;
            PasswordIsVisible = true;
            ConfirmPasswordIsVisible = true;
        }
        public override string Title => Resources.EnterPasswordDialog_Title;
        public override Visibility BottomPanelVisibility => Visibility.Visible;
        public override Visibility OkButtonVisibility => Visibility.Visible;
        public override Visibility CancelButtonVisibility => Visibility.Visible;
    }
}
