using System.Reflection;
using System.Windows;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// A text or password typed for the remote side (the viewer's "paste on the remote computer"), with its
    /// preface and limit; OK closes with DialogResult true.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class EnterPasswordVM : DialogWindowVM
    {
        private string _password;
        private string _preface;
        private string _watermark;
        private int _passwordMaxLength;

        public EnterPasswordVM()
        {
            BottomPanelVisibility = Visibility.Visible;
            OkButtonVisibility = Visibility.Visible;
            CancelButtonVisibility = Visibility.Visible;
        }

        public override bool OkButtonIsDefault => true;

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public string Preface
        {
            get => _preface;
            set
            {
                _preface = value;
                OnPropertyChanged(nameof(Preface));
            }
        }

        public string Watermark
        {
            get => _watermark;
            set
            {
                _watermark = value;
                OnPropertyChanged(nameof(Watermark));
            }
        }

        public int PasswordMaxLength
        {
            get => _passwordMaxLength;
            set
            {
                _passwordMaxLength = value;
                OnPropertyChanged(nameof(PasswordMaxLength));
            }
        }


        public void SetOkButtonText(string text) => OkButtonText = text;
    }
}
