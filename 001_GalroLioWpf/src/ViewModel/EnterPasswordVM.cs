using System;
using System.Windows;
using TorbeRo.Shared.WPF;
using GalroLio.Wpf.Properties;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// Asks for a password or a text (the options' config password, a text to paste on the remote
    /// computer). OK with a CheckPassword that refuses the text says so and stays open; otherwise
    /// the dialog closes with DialogResult true, Cancel with false.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class EnterPasswordVM : DialogWindowVM
    {
        private string _preface;
        private string _watermark = Resources.strPasswordWatermark;
        private string _password = string.Empty;
        private int _passwordMaxLength;

        /// <summary>
        /// Checks the entered password; null takes any.
        /// </summary>
        public Func<string, bool> CheckPassword { get; set; }

        public EnterPasswordVM()
        {
            Title = Resources.EnterPasswordDialog_Title;
            OkButtonCommand = new CustomCommand(p =>
            {
                if (CheckPassword != null && !CheckPassword(Password))
                {
                    ShowMessageBox(new MessageBoxParameters
                    {
                        OwnerWindow = OwnerWindow,
                        MessageText = Resources.strPasswordIsInvalid,
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Warning
                    });
                    return;
                }
                CloseDialog(true);
            });
            CancelButtonCommand = new CustomCommand(p => CloseDialog(false));
        }

        public override Visibility BottomPanelVisibility => Visibility.Visible;
        public override Visibility OkButtonVisibility => Visibility.Visible;
        public override Visibility CancelButtonVisibility => Visibility.Visible;
        public override bool OkButtonIsDefault => true;
        public override ResizeMode ResizeMode => ResizeMode.NoResize;

        public void SetOkButtonText(string text)
        {
            OkButtonText = text;
        }

        public string Preface
        {
            get => _preface;
            set { _preface = value; OnPropertyChanged(nameof(Preface)); }
        }

        public string Watermark
        {
            get => _watermark;
            set { _watermark = value; OnPropertyChanged(nameof(Watermark)); }
        }

        public string Password
        {
            get => _password;
            set { _password = value; OnPropertyChanged(nameof(Password)); }
        }

        public int PasswordMaxLength
        {
            get => _passwordMaxLength;
            set { _passwordMaxLength = value; OnPropertyChanged(nameof(PasswordMaxLength)); }
        }
    }
}
