using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// A read-only text (the licence agreement) in a ViewTextControlVM dialog.
    /// </summary>
    public partial class ViewTextControl : UserControl
    {
        public ViewTextControl()
        {
            InitializeComponent();
        }
    }
}
