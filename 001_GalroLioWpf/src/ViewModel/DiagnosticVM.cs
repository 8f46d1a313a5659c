using System.ComponentModel;
using GalroLio.CorpServices.Activation;
using GalroLio.CorpServices.Feedback;
using TorbeRo.Shared.DynamicProxies;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// What the diagnostic report form edits: the user's e-mail (locked when the licence names
    /// it) and the problem description, sent with the logs.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class DiagnosticVM : INotifyPropertyChanged
    {
        private string _userEmail;
        private string _description;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsDescriptionRequired { get; set; }

        public bool UserEmailIsEnabled { get; set; } = true;

        public string UserEmailLabel { get; set; }

        public string UserEmail
        {
            get => _userEmail;
            set { _userEmail = value; OnPropertyChanged(nameof(UserEmail)); }
        }

        public string Description
        {
            get => _description;
            set { _description = value; OnPropertyChanged(nameof(Description)); }
        }

        public UserDefinedFeedbackConfig GetFeedbackConfig()
        {
            return new UserDefinedFeedbackConfig
            {
                Email = UserEmail ?? string.Empty,
                Text = Description ?? string.Empty,
                AttachLogs = true
            };
        }
    }

    /// <summary>
    /// Validates the diagnostic form: an e-mail in a valid form, and a description when it is
    /// required.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class DiagnosticVMProxy : DataErrorInfoProxy
    {
        public DiagnosticVMProxy(DiagnosticVM proxiedObject) : base(proxiedObject)
        {
        }

        public override bool Validate()
        {
            base.Validate();
            var vm = (DiagnosticVM)ProxiedObject;
            if (string.IsNullOrWhiteSpace(vm.UserEmail))
                AddValidationResult(nameof(DiagnosticVM.UserEmail), Properties.Resources.strUserEmailMustBeSpecified);
            else if (!AbstractLicenseActivation.IsEmailAddress(vm.UserEmail))
                AddValidationResult(nameof(DiagnosticVM.UserEmail), Properties.Resources.strLicensing_EmailHasInvalidFormat);
            if (vm.IsDescriptionRequired && string.IsNullOrWhiteSpace(vm.Description))
                AddValidationResult(nameof(DiagnosticVM.Description), Properties.Resources.strEnterProblemDescription);
            return !HasErrors;
        }
    }
}
