using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Meeting
{
    /// <summary>
    /// What the meeting shows, chosen before it starts (StartMeetingControlVM with its SelectApplicationControl).
    /// </summary>
    public partial class StartMeetingControl : UserControl
    {
        public StartMeetingControl()
        {
            InitializeComponent();
        }
    }
}
