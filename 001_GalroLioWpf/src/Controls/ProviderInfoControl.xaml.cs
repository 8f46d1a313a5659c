/*
 * Code-behind that only loads the ProviderInfoControl markup through InitializeComponent; this
 * part of the class defines no logic of its own.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using VisualTreeHelper = System.Windows.Media.VisualTreeHelper;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// Логика взаимодействия для ProviderInfoControl.xaml
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public partial class ProviderInfoControl
    {
        public ProviderInfoControl()
        {
            InitializeComponent();
        }
    }
}
