/*
 * Code-behind for SelectApplicationControl whose constructor only loads the XAML through
 * InitializeComponent, adding no behavior in this part of the class.
 */
using GalroLio.Wpf.ViewModel;
using System.Windows;
using System.Windows.Controls;
namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// Логика взаимодействия для SelectApplicationControl.xaml
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public partial class SelectApplicationControl : UserControl
    {
        public SelectApplicationControl()
        {
            InitializeComponent();

        }
    }
}
