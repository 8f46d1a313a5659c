using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Meeting
{
    /// <summary>
    /// A meeting of this machine: its start and lifetime, its id, and its end (OrganizeMeetingVM).
    /// </summary>
    public partial class OrganizeMeetingControl : UserControl
    {
        public OrganizeMeetingControl()
        {
            InitializeComponent();
        }
    }
}
