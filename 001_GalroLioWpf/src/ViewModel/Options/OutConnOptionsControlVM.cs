/*
 * Runs the outgoing-connections options page. The constructor loads an OutConnOptionsVM from the
 * shared configuration and wraps it in a DataErrorInfoProxy. It then opens an edit session on that
 * proxy, and the view binds to the proxy. The OK command validates the proxy, ends the edit, saves
 * the wrapped object and closes the owner window. A separate command clears the saved screen
 * resolutions after a Yes/No prompt and persists that change at once.
 */
using System;
using System.Reflection;
using System.Windows;
using TorbeRo.Shared.DynamicProxies;
using TorbeRo.Shared.WPF;
using GalroLio.Common;

namespace GalroLio.Wpf.ViewModel.Options
{
    [Obfuscation(Feature = "base64-encryption_strings", Exclude = false, StripAfterObfuscation = true)]
    public class OutConnOptionsControlVM : OptionsPageVM
    {
        /// <summary>
        /// Prefix for log entries so errors can be traced to this class and method.
        /// </summary>
        private const string ClsName = "OutConnOptionsControlVM";

        public CustomCommand ResetScreenResolutionsCommand { get; protected set; }

        public override string Title
        {
            get { return Properties.Resources.strOptionsTitle_OutgoingConnections; }
        }

        public override Visibility BottomPanelVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility OkButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility CancelButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public OutConnOptionsControlVM()
        {
            // Validation runs before anything is written. If the proxy reports errors, its
            // combined Error text is shown and the dialog stays open with the edit session still
            // active.
            OkButtonCommand = new CustomCommand(parameter =>
            {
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

                // Ends the edit session opened by BeginEdit in the constructor. Save then copies
                // the wrapped OutConnOptionsVM values into the configuration.
                EditObject.EndEdit();
                ((OutConnOptionsVM)(EditObject.ProxiedObject)).Save();

                // The result is set before Close so the caller of ShowDialog sees true.
                OwnerWindow.DialogResult = true;
                OwnerWindow.Close();
            });

            ResetScreenResolutionsCommand = new CustomCommand(ResetScreenResolutions);

            // Load must run before the object is wrapped, so the proxy starts from the current
            // configuration values.
            var editObj = new OutConnOptionsVM();
            editObj.Load();

            EditObject = new DataErrorInfoProxy(editObj);
            EditObject.BeginEdit();
        }

        private void ResetScreenResolutions(object emptyObject)
        {
            try
            {
                var mbParams = new MessageBoxParameters()
                {
                    MessageText = "Do you want to reset saved screen resolutions configuration?",
                    MessageBoxButton = MessageBoxButton.YesNo,
                    MessageBoxImage = MessageBoxImage.Question
                };

                // The callback reads mbParams.MessageBoxResult, so it captures the same parameters
                // object that the message box fills in.
                mbParams.ActionOnClose = o =>
                {
                    if (mbParams.MessageBoxResult == MessageBoxResult.Yes)
                    {
                        // Clears and saves the configuration right away, whether or not the page
                        // is later confirmed with OK or cancelled.
                        RaConfig.Instance.ClientConfig.ServersConfigList.ClearResolutionsConfig();
                        RaConfig.Instance.Save();
                    }
                };

                ShowMessageBox(mbParams);
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the page stays usable.
                Logger.Error(ClsName + ".ResetScreenResolutions", ex);
            }
        }
    }
}
