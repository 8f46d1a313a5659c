using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using GalroLio.Common;
using GalroLio.CommonHelpers.SystemInfo;
using GalroLio.Wpf.Controls.Notifications;
using GalroLio.Wpf.Properties;
using GalroLio.Wpf.ViewModel;
using GalroLio.Wpf.ViewModel.Notifications;
using Timer = System.Windows.Forms.Timer;

namespace GalroLio.Wpf.Dialogs
{
	/// <summary>
	/// Interaction logic for NotificationWindow.xaml
	/// </summary>
[System.Reflection.Obfuscation]
	public partial class NotificationWindow : Window, INotifyPropertyChanged
	{
		#region Fields
		private const string ClsName = "NotificationWindow";

		/// <summary>
		/// Shared by every notification and ordered oldest first. Every read or change takes a lock
		/// on this list.
		/// </summary>
		private static readonly List<NotificationWindow> _openNotifications = new List<NotificationWindow>();
		/// <summary>
		/// Stops CloseAll from running again while it is still emptying the list.
		/// </summary>
		private static volatile bool _closeInProgress = false;

		private bool _allowFocus;
		private IntPtr _currentForegroundWindow;
		private readonly NotificationWindowParameters _parameters;
		private Timer _lifeTimer;
		private bool _startAnimationClosing;
		#endregion Fields
		#region Public Properties
		public static readonly DependencyProperty DialogWindowVMProperty = DependencyProperty.Register("DialogWindowVM", typeof(DialogWindowVM), typeof(NotificationWindow));

		public DialogWindowVM DialogWindowVM
		{
			get { return (DialogWindowVM)GetValue(DialogWindowVMProperty); }
			set
			{
				SetValue(DialogWindowVMProperty, value);
				OnPropertyChanged("DialogWindowVM");
			}
		}

		public static readonly DependencyProperty UserControlProperty =
			DependencyProperty.Register("UserControl", typeof(System.Windows.Controls.UserControl), typeof(NotificationWindow), new FrameworkPropertyMetadata(AdjustControl));

		public System.Windows.Controls.UserControl UserControl
		{
			get { return (System.Windows.Controls.UserControl)GetValue(UserControlProperty); }
			set 
			{ 
				SetValue(UserControlProperty, value);
				OnPropertyChanged("UserControl");
			}
		}

		/// <summary>
		/// Property-changed callback for UserControl. If the hosted control's DataContext is a
		/// DialogWindowVM, its title bar and border are hidden and it becomes this window's
		/// DialogWindowVM. Any other control is shown unchanged.
		/// </summary>
		private static void AdjustControl(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				NotificationWindow webContainer = source as NotificationWindow;

				if (webContainer == null)
				{
					return;
				}

				if (webContainer.UserControl == null)
				{
					return;
				}

				var controlDataContext = webContainer.UserControl.DataContext as DialogWindowVM;
				if (controlDataContext == null)
				{
					return;
				}

				controlDataContext.TitleBarVisibility = Visibility.Collapsed;
				controlDataContext.ModalControlBorderThickness = new Thickness(0);

				webContainer.DialogWindowVM = controlDataContext;
			}
			catch (Exception ex)
			{
				Logger.Error("NotificationWindow.AdjustControl", ex);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public NotificationWindowParameters Parameters
		{
			get { return _parameters; }
		}
		#endregion Public Properties
		#region Constructor - Destructors
		public NotificationWindow(NotificationWindowParameters parameters)
		{
			InitializeComponent();
			_parameters = parameters;

			if (_parameters != null)
			{
				// High priority gets no life timer, so it stays open until it is closed directly.
				if (_parameters.Priority != NotificationWindowPriority.High)
				{
					// Close the notification after a while
					_lifeTimer = new Timer();
					_lifeTimer.Tick += LifeTimer_Tick;
					// 20000 ms gives 20 seconds on screen, counted from Loaded.
					_lifeTimer.Interval = 20000;
				}
			}
		}
		#endregion Constructor - Destructors
		#region Public methods
		/// <summary>
		/// Used to Close All Notification Windows if any is open
		/// </summary>
		public static void CloseAll()
		{
			if (_closeInProgress)
			{
				return;
			}

			_closeInProgress = true;

			// The loop ends only once the Closed handler has removed each window. The first Close
			// on a window only starts its close animation. The next pass gets the same window, and
			// that Close goes through.
			while (true)
			{
				NotificationWindow popup;
				lock (_openNotifications)
				{
					popup = _openNotifications.FirstOrDefault();
				}

				if (popup == null)
				{
					break;
				}

				popup.Close();
			}
			_closeInProgress = false;
		}

		public static void Show(NotificationWindowParameters parameters, System.Windows.Controls.UserControl userControl)
		{
			// UserControl is set before Show, so Loaded can already forward to DialogWindowVM.
			var popup = new NotificationWindow(parameters) { UserControl = userControl };

			popup.Show();
		}

		public static void ShowRecordNotification(string from, bool inProgress)
		{
			string temp = string.Format(Properties.Resources.strSessionRecordingTurnedOnOff, inProgress ? Properties.Resources.strON : Properties.Resources.strOFF);
			ShowSimpleNotification(NotificationWindowPriority.Normal, "playRecordPicture2", from, temp);
		}

		public static void ShowSimpleNotification(NotificationWindowPriority priority, string imageName, string header, string message, ICommand openCommand = null, string openCommandTooltip = null)
		{
			SimpleNotificationControl userControl = new SimpleNotificationControl();
			SimpleNotificationVM dataContext = (SimpleNotificationVM)userControl.DataContext;

			dataContext.Header = header;
			dataContext.Message = message;
			dataContext.ImageName = imageName;
			dataContext.Priority = priority;
			dataContext.OpenCommand = openCommand;
			dataContext.OpenCommandTooltip = openCommandTooltip;

			Show(new NotificationWindowParameters() { Priority = priority }, userControl);
		}

		/// <summary>
		/// Causes it to Open as soon as is created, in most cases, simply called show.
		/// </summary>
		public new void Show()
		{
			// Records the window that had focus before showing, so Activated can hand focus back
			// to it.
			_currentForegroundWindow = NativeMethods.GetForegroundWindow();

			// Open without activation, the current application remains the active window
			ShowActivated = false;

			base.Show();

			StartOpenAnimation();
		}

		#endregion Public methods
		#region Private Methods

		private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
		{
			DialogWindowVM?.OnLoaded(sender, e);
			SetWindowPosition(this, GetWindowBasePosition());

			lock (_openNotifications)
			{
				// Only high priority notifications stay open when a new one appears
				foreach (var popup in _openNotifications.Where(item => item.Parameters.Priority != NotificationWindowPriority.High).ToList())
				{
					// Lower-priority windows leave the list at once. Their close animation may
					// still be running, so the Remove in the Closed handler then finds nothing.
					popup.Close();
					_openNotifications.Remove(popup);
				}

				foreach (var popup in _openNotifications)
				{
					// Remaining windows move up one gap, and the new one takes the bottom slot.
					popup.Top -= GetVerticalGapInTile();
				}

				_openNotifications.Add(this);
				SystemSounds.Asterisk.Play();

				_lifeTimer?.Start();
			}
		}

		private int GetVerticalGapInTile()
		{ return (int) SystemParameters.CaptionHeight * 2; }

		private Point GetWindowBasePosition()
		{
			System.Drawing.Rectangle monitorRectScaled = new MonitorsInfo().PrimaryMonitorInfo().GetWorkRectScaled();
			// This is the bottom-right corner with a 10 px margin. For example, a 1920x1040 work
			// area with a 350x110 window gives (1560, 920).
			return new Point(monitorRectScaled.Width - this.Width - 10, monitorRectScaled.Height - this.Height - 10);
		}

		private void SetWindowPosition(NotificationWindow window, Point position)
		{
			window.Left = position.X;
			window.Top = position.Y;
		}

		/// <summary>
		/// Next two functions are handling the focus, the window does not take
		/// the focus away from the current foreground window until its content is rendered
		/// </summary>
		private void NotificationWindow_Activated(object sender, EventArgs e)
		{
			// Activation before the content has rendered gives focus back to the window that had
			// it.
			if (_allowFocus == false)
			{
				NativeMethods.SetForegroundWindow(_currentForegroundWindow);
			}
		}

		private void NotificationWindow_OnContentRendered(object sender, EventArgs e)
		{
			_allowFocus = true;
		}

		private void NotificationWindow_FormClosed(object sender, EventArgs e)
		{
			lock (_openNotifications)
			{
				_openNotifications.Remove(this);

				if (_openNotifications.Count > 0)
				{
					int delta = 0;

					// Restacks from the newest window, which goes in the bottom slot, upward. For
					// example, deltas run 0, 46, 92.
					for (int i = _openNotifications.Count - 1; i >= 0; i--)
					{

						Point currentPosition = GetWindowBasePosition();
						currentPosition.Y -= delta;

						SetWindowPosition(_openNotifications[i], currentPosition);

						delta += GetVerticalGapInTile();
					}
				}

				TerminateLifeTimer();
			}
		}

		private void LifeTimer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped first so it cannot tick again while the close animation runs.
			TerminateLifeTimer();
			Close();
		}

		private void TerminateLifeTimer()
		{
			try
			{
				if (_lifeTimer != null)
				{
					_lifeTimer.Stop();
					_lifeTimer.Dispose();
				}
			}
			catch { }
			// Cleared even if Stop or Dispose throws, so a later call does nothing.
			_lifeTimer = null;
		}

		private void StartOpenAnimation()
		{
			// Only a resource that is a Storyboard is animated.
			if (FindResource("SB_Open") is not Storyboard openAnimation)
			{
				return;
			}

			SetEasingFunctionExpanding(openAnimation, false);
			Storyboard.SetTarget(openAnimation, this);

			openAnimation.Begin();
		}

		private void StartCloseAnimation()
		{
			Focus();
			if (FindResource("SB_Close") is not Storyboard closeAnimation)
			{
				return;
			}

			SetEasingFunctionExpanding(closeAnimation, true);
			Storyboard.SetTarget(closeAnimation, this);

			// This second Close passes the Closing handler, because _startAnimationClosing is
			// already set.
			closeAnimation.Completed += (p, v) =>
				{
					Close();
				};

			closeAnimation.Begin();
		}

		private void SetEasingFunctionExpanding(Storyboard storyboard, bool isHide)
		{
			// Ease-in when hiding and ease-out when showing.
			EasingFunctionBase easinFuntion = new PowerEase
				{
					EasingMode = isHide == true ? EasingMode.EaseIn : EasingMode.EaseOut
				};

			if (storyboard.Children.Count <= 0)
			{
				return;
			}
			// Only the first child is eased, and only if it is a DoubleAnimation.
			if (storyboard.Children[0] is DoubleAnimation animationTemp)
			{
				animationTemp.EasingFunction = easinFuntion;
			}
		}

		private void NotificationWindow_Closing(object sender, CancelEventArgs e)
		{
			if (_startAnimationClosing)
				return;

			_startAnimationClosing = true;
			// The first close request is cancelled and replaced by the animation. The flag lets
			// the later Close through.
			e.Cancel = true;
			StartCloseAnimation();
		}
		#endregion Private Methods
	}
}
