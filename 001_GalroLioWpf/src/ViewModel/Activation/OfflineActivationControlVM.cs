/*
 * View model for the offline activation dialog, which is full screen, resizable and has no title
 * bar. Its constructor builds a two-entry category tree, with "SendRequest" selected first and
 * "Activate" second, and binds the cancel command to OnClosed. OptionsCategory and ActivationVM
 * are bindable properties that raise change notifications.
 */
using System.Windows;
using System.Reflection;
using System.Windows.Controls;

using GalroLio.Common;
using GalroLio.Wpf.ViewModel.Options;

using TorbeRo.Shared.WPF;

using GalroLio.Wpf.Controls.Activation;

namespace GalroLio.Wpf.ViewModel.Activation
{
    [Obfuscation()]
    public class OfflineActivationControlVM : DialogWindowVM
    {
        private TreeNodeCollection _optionsCategory;
        private BaseActivationControlVM _activationVm;

        public TreeNodeCollection OptionsCategory
        {
            get { return _optionsCategory; }
            set
            {
                _optionsCategory = value;
                // The notification uses a literal name, so it must match the property name if the
                // property is renamed.
                OnPropertyChanged("OptionsCategory");
            }
        }

        public BaseActivationControlVM ActivationVM
        {
            get { return _activationVm; }
            set
            {
                _activationVm = value;
                // The literal string must track the property name, or bindings to ActivationVM
                // will not refresh.
                OnPropertyChanged("ActivationVM");
            }
        }

        public OfflineActivationControlVM()
        {
            ControlMargin = new Thickness(0);

            // Cancel closes the dialog directly, without setting any result flag.
            CancelButtonCommand = new CustomCommand(p =>
            {
                OnClosed();
            });

            var treeCategory = new TreeNodeCollection
                {
                    new TreeNode
                    {
                        // The Name values identify the categories. The DisplayName values come
                        // from resources, and IsSelected makes the send-request step the initial
                        // selection.
                        Name = "SendRequest", DisplayName = Properties.Resources.strOfflineActivation_SendRequest,
                        IsSelected = true
                    },
                    new TreeNode
                    {
                        Name = "Activate", DisplayName  = Properties.Resources.strOfflineActivation_Activate
                    }
                };

            OptionsCategory = treeCategory;
            
        }

        public override string Title
        {
            get { return Properties.Resources.strOfflineActivationDialog_Title; }
        }

        public override bool IsFullScreen
        {
            get { return true; }
        }

        public override ResizeMode ResizeMode
        {
            get { return ResizeMode.CanResize; }
        }

        public override Visibility TitleBarVisibility
        {
            get { return Visibility.Collapsed; }
        }

        public override Visibility LogoVisibility
        {
            get { return Visibility.Visible; }
        }

        public override ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return ScrollBarVisibility.Disabled; }
        }

        public override Visibility CancelButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        /// <summary>
        /// The cancel button is relabelled as a close button.
        /// </summary>
        public override string CancelButtonText
        {
            get { return Properties.Resources.btnClose_Text; }
        }

    }
}
