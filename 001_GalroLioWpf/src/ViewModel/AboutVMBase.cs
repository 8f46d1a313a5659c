using TorbeRo.Shared.WPF;
using GalroLio.Common;
using GalroLio.CorpServices;
using GalroLio.CorpServices.Activation;
using GalroLio.Wpf.Controls;
using GalroLio.Wpf.Properties;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace GalroLio.Wpf.ViewModel;

[Obfuscation]
public class AboutVMBase : DialogWindowVM
{
    /// <summary>
    /// Prefix for log entries, combined with the method name in ShowEula's catch block.
    /// </summary>
    private const string ClsName = "AboutVMBase";

    /// <summary>
    /// Seeded from AppState when the view model is constructed; the setter raises change
    /// notification so bindings follow later changes.
    /// </summary>
    private bool _isOnSecureDesktop = AppState.Instance.OnSecureDesktop;

    private string _trialText;

    public string ProductName => RaLicenseDependantConfigStatic.ProductDisplayNameForAboutWindow;

    public string BuildNumber => RaConfigStatic.BuildText(Resources.lblBuild_Text);
    public string Copyright => GalroLio.Product.Resources.CopyrightText;

    public string Website => RaConfigStatic.Website;

    public bool IsFreeware
    {
        get
        {
            if (HardwareId.IsBootRestoreMode) 
                return false;
            if (GalroLioConfig.IsQuickSupport)
                return false;
            return RaLicense.Instance.IsFreeWare;
        }
    }
    public bool IsTrial
    {
        get
        {
            if (HardwareId.IsBootRestoreMode) 
                return false;
            if (GalroLioConfig.IsQuickSupport)
                return false;
            // Trial is reported only when the licence is neither freeware nor licensed, so a
            // licensed install whose trial flag is still set reads as not trial.
            return !RaLicense.Instance.IsFreeWare && !RaLicense.Instance.IsLicensed && RaLicense.Instance.IsTrial;
        }
    }

    public bool IsLicensed
    {
        get
        {
            if (HardwareId.IsBootRestoreMode) 
                return false;

            if (GalroLioConfig.IsQuickSupport)
                return false;
            return RaLicense.Instance.IsLicensed;
        }
    }

    public string UserEmail => RaConfig.Instance.GetUserEMail();
    public string LicenseKey => RaLicenseSettings.Instance.ActivateKey;

    public string TrialText
    {
        get => _trialText;
        set
        {
            _trialText = value;
            OnPropertyChanged("TrialText");
        }
    }

    public bool IsOnSecureDesktop
    {
        get => _isOnSecureDesktop;

        set
        {
            _isOnSecureDesktop = value;
            OnPropertyChanged("IsOnSecureDesktop");
        }
    }

    public override Visibility TopBannerVisibility => Visibility.Visible;
    public override Visibility BottomPanelVisibility => Visibility.Visible;
    public override Visibility CancelButtonVisibility => Visibility.Visible;
    public override string CancelButtonText => Resources.btnClose_Text;
    public ICommand ShowEulaCommand { get; protected set; }

    public AboutVMBase()
    {
        // A null expiry date fills the format placeholder with an empty string. The text is set
        // once here and not recomputed on property reads.
        DateTime? d = RaLicense.Instance.GetExpirationDate();
        TrialText = string.Format(Resources.strLabelTrialExpiresOn, d == null ? string.Empty : d.Value.ToLongDateString());

        ShowEulaCommand = new CustomCommand((parameters) => ShowEula());
        // When hosted by another view model's window, closing is signalled through OnClosed;
        // otherwise the owning window is closed directly if one is set.
        CancelButtonCommand = new CustomCommand(parameter =>
        {
            if (OwnerWindowVM != null)
            {
                OnClosed();
            }
            else
            {
                OwnerWindow?.Close();
            }
        });
    }

    private void ShowEula()
    {
        try
        {
            var path = Path.Combine(System.Windows.Forms.Application.StartupPath, "license.txt");

            // Throwing here sends a missing file through the same log-and-message-box path as any
            // read or display error.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not found: " + path);
            }

            var viewLicense = new ViewTextControl();
            var vm = (ViewTextControlVM)viewLicense.DataContext;
            var dialog = new BaseDialog
            {
                UserControl = viewLicense,
                Owner = OwnerWindow ?? OwnerWindowVM?.OwnerWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            vm.Text = File.ReadAllText(path);

            // Clears any locally set SizeToContent value on the dialog, so the value comes from
            // its style or default rather than that local setting.
            dialog.ClearValue(Window.SizeToContentProperty);
            dialog.ShowDialog();
        }
        catch (Exception e)
        {
            Logger.Error($"{ClsName}.{nameof(ShowEula)}", e);
            ShowMessageBox(new MessageBoxParameters
            {
                MessageText = e.Message,
                MessageBoxButton = MessageBoxButton.OK,
                MessageBoxImage = MessageBoxImage.Error
            });
        }
    }
}
