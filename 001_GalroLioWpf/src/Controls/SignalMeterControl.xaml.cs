/*
 * Code-behind for SignalMeterControl whose constructor only loads the markup through
 * InitializeComponent, adding no fields, handlers or logic in this part.
 */
using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// Логика взаимодействия для SignalMeterControl.xaml
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public partial class SignalMeterControl : UserControl
    {
        public SignalMeterControl()
        {
            InitializeComponent();
        }
    }
}
