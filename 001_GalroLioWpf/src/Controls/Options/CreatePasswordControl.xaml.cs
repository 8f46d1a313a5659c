using System.Windows.Controls;
using GalroLio.Wpf.ViewModel.Options;

namespace GalroLio.Wpf.Controls.Options
{
    /// <summary>
    /// Sets or regenerates the custom password (CreatePasswordVM).
    /// </summary>
    public partial class CreatePasswordControl : UserControl
    {
        public CreatePasswordControl(CreatePasswordVM viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
