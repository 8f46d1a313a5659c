/*
 * Backs a resizable dialog that shows a block of text bound to Text, with a bottom-panel button
 * labelled Close that shuts the owner window.
 */
using System.Windows;
using TorbeRo.Shared.WPF;
using GalroLio.Wpf.Properties;

namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public class ViewTextControlVM : DialogWindowVM
    {
        #region // Properties

        private string _text = "";

        public ViewTextControlVM() : base()
        {
            // The cancel command closes the owner window directly and sets no DialogResult.
            CancelButtonCommand = new CustomCommand((parameter) => OwnerWindow.Close());
        }

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }
        #endregion

        public override ResizeMode ResizeMode => ResizeMode.CanResizeWithGrip;
        public override int DefaultWidth => 700;
        public override int DefaultHeight => 600;
        /// <summary>
        /// The minimum size equals the default 700 by 600, so the window can grow but cannot shrink
        /// below its opening size.
        /// </summary>
        public override double MinWidth => 700;
        public override double MinHeight => 600;
        public override Visibility BottomPanelVisibility => Visibility.Visible;
        public override Visibility CancelButtonVisibility => Visibility.Visible;
        public override string CancelButtonText => Resources.btnClose_Text;
    }
}
