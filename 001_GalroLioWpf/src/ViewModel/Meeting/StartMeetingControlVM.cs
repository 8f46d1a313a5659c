/*
 * Full-screen dialog with no title bar whose content area shows the UserControl in
 * CurrentUserControl. Callers set SelectApplicationControl and then call Init to display it;
 * calling Init first leaves the content null. OK and Cancel both end in CloseControl, with true or
 * false.
 */
using System.Windows;
using System.Windows.Controls;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.Meeting
{
    [System.Reflection.Obfuscation]
    public class StartMeetingControlVM : DialogWindowVM
    {
        private UserControl _currentUserControl;
        private GalroLio.Wpf.Controls.SelectApplicationControl _selectApplicationControl;

        public UserControl CurrentUserControl
        {
            get { return _currentUserControl; }
            set
            {
                _currentUserControl = value;
                OnPropertyChanged("CurrentUserControl");
            }
        }

        public GalroLio.Wpf.Controls.SelectApplicationControl SelectApplicationControl
        {
            get { return _selectApplicationControl; }
            set
            {
                _selectApplicationControl = value;
                OnPropertyChanged("SelectApplicationControl");
            }
        }

        public override bool IsFullScreen
        {
            get{return true;}
        }

        public override Visibility TitleBarVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        public override Visibility BottomPanelVisibility
        {
            get{return Visibility.Visible;}
        }

        public override Visibility OkButtonVisibility
        {
            get{return Visibility.Visible;}
        }

        public override bool OkButtonIsDefault
        {
            get { return true; }
        }

        public override Visibility CancelButtonVisibility
        {
            get{return Visibility.Visible;}
        }

		public StartMeetingControlVM()
        {
            // A zero margin, together with the full-screen and collapsed title bar overrides,
            // leaves no frame around the content.
            ControlMargin = new Thickness(0);
            CancelButtonCommand = new CustomCommand(parameter => CloseControl(false));
            OkButtonCommand = new CustomCommand(OKButtonClick);
        }
        
        public void Init()
        {
            CurrentUserControl = SelectApplicationControl;
        }

        /// <summary>
        /// Only closes with a true result. The selected application is not read here.
        /// </summary>
        private void OKButtonClick(object parameter)
        {
            CloseControl(true);
        }

	    /// <summary>
	    /// DialogResult is stored before closing, so both paths see it. Closing is delegated to
	    /// OnClosed when an owner view model exists; otherwise the owner window is closed if one is
	    /// set.
	    /// </summary>
	    private void CloseControl(bool result)
	    {
	        DialogResult = result;
            if (OwnerWindowVM != null)
            {
                OnClosed();
            }
            else
            {
                OwnerWindow?.Close();
            }
        }
    }
}
