/*
 * Runs the proxy settings page. The constructor loads a ProxySettingsVM from configuration and
 * wraps it in a DataErrorInfoProxy, which supplies validation from the attributes on
 * ProxySettingsVM. It also begins an edit session on that proxy. OK and Cancel set DialogResult on
 * this view model and then close either the owner window or, when there is none, raise Closed
 * through OnClosed. This lets the page work both as a window and as an inline modal control.
 */
using System.Reflection;
using System.Windows;
using TorbeRo.Shared.DynamicProxies;
using TorbeRo.Shared.WPF;
using GalroLio.Common;

namespace GalroLio.Wpf.ViewModel.Options
{
    [Obfuscation(Feature = "base64-encryption_strings", Exclude = false, StripAfterObfuscation = true)]
    public class ProxySettingsControlVM : OptionsPageVM
    {
        public override string Title
        {
            get { return Properties.Resources.strProxySetting_Title; }
        }

        public override Visibility BottomPanelVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility CancelButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility OkButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        private bool _isManual;
        public bool IsManual
        {
            get { return this._isManual; }
            set
            {
                this._isManual = value;
                OnPropertyChanged("IsManual");
            }
        }

        private bool _useProxy;
        public bool UseProxy
        {
            get { return this._useProxy; }
            set
            {
                this._useProxy = value;
                OnPropertyChanged("UseProxy");
            }
        }

        public ProxySettingsControlVM()
        {
            OkButtonCommand = new CustomCommand(parameter =>
            {
                // Validation runs before anything is written. If the proxy reports errors, its
                // Error text is shown and the page stays open in edit mode.
                EditObject.Validate();

                if (EditObject.HasErrors)
                {
                    ShowMessageBox(new MessageBoxParameters()
                    {
                        MessageText = EditObject.Error,
                        Caption = Title,
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Error
                    });
                    return;
                }

                // Ends the edit session, then saves the wrapped ProxySettingsVM into the network
                // configuration.
                EditObject.EndEdit();
                ((ProxySettingsVM)(EditObject.ProxiedObject)).Save();

                // The view model's own result is set before closing, so a host without an owner
                // window can read it in its Closed handler.
                DialogResult = true;

                if (OwnerWindow != null)
                {
                    OwnerWindow.DialogResult = true;
                    OwnerWindow.Close();
                }
                else
                {
                    // With no owner window, OnClosed signals the hosting modal layer to close the
                    // page.
                    OnClosed();
                }
            });

            // Cancel neither ends the edit nor calls Save, so the network configuration keeps the
            // values it was loaded with.
            CancelButtonCommand = new CustomCommand(parameter =>
            {
                DialogResult = false;

                if (OwnerWindow != null)
                {
                    OwnerWindow.DialogResult = false;
                    OwnerWindow.Close();
                }
                else
                {
                    OnClosed();
                }
            });

            var editObj = new ProxySettingsVM();
            editObj.Load();

            // The proxy is created after Load, so its edit session starts from the loaded values.
            EditObject = new DataErrorInfoProxy(editObj);
            EditObject.BeginEdit();
        }
    }
}
