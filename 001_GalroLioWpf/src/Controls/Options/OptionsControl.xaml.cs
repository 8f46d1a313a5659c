using System.Windows;
using System.Windows.Controls;
using GalroLio.Wpf.ViewModel.Options;

namespace GalroLio.Wpf.Controls.Options
{
    /// <summary>
    /// The options dialog: the page tree of OptionsDialogVM and the selected page.
    /// </summary>
    public partial class OptionsControl : UserControl
    {
        public OptionsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tree's selection is the dialog's SelectedCategory, whose page is shown.
        /// </summary>
        private void TreeOptions_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((OptionsDialogVM)DataContext).SelectedCategory = e.NewValue as TreeNode;
        }
    }
}
