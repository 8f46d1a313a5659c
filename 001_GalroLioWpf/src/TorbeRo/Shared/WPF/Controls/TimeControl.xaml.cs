using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TorbeRo.Shared.WPF.Controls
{
	[Obfuscation]
	public partial class TimeControl : UserControl
	{
		public int HourMaximum
		{
			get { return (int)GetValue(HourMaximumProperty); }
			set { SetValue(HourMaximumProperty, value); }
		}

		private static void OnHourMaximumChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }

		public int TimeMaximum
		{
			get { return (int)GetValue(TimeMaximumProperty); }
			set { SetValue(TimeMaximumProperty, value); }
		}

		private static void OnTimeMaximumChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }

		public int TimeMinimum
		{
			get { return (int)GetValue(TimeMinimumProperty); }
			set { SetValue(TimeMinimumProperty, value); }
		}

		private static void OnTimeMinimumChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { }

		[Obfuscation]
		public TypeStyle StyleTime
		{
			get { return (TypeStyle)GetValue(StyleTimeProperty); }
			set { SetValue(StyleTimeProperty, value); }
		}

		private static void OnTypeStyleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			TypeStyle typeStyle = (TypeStyle)e.NewValue;
			TimeControl timeControl = obj as TimeControl;
			// Every part and separator is collapsed first, then each style shows only its own
			// parts.
			if (timeControl != null)
			{
				timeControl.hour.Visibility = Visibility.Collapsed;
				timeControl.min.Visibility = Visibility.Collapsed;
				timeControl.sec.Visibility = Visibility.Collapsed;
				timeControl.sep1.Visibility = Visibility.Collapsed;
				timeControl.sep2.Visibility = Visibility.Collapsed;
				switch (typeStyle)
				{
					case TypeStyle.All: timeControl.hour.Visibility = Visibility.Visible; timeControl.min.Visibility = Visibility.Visible; timeControl.sec.Visibility = Visibility.Visible; timeControl.sep1.Visibility = Visibility.Visible; timeControl.sep2.Visibility = Visibility.Visible; break;
					// Separator columns have MinWidth 6 in the layout, so MinWidth is zeroed too
					// or hidden separators would still take space. _lastFocusTime points at the
					// only visible part so the buttons step it.
					case TypeStyle.OnlyHours: timeControl.cold_hour.Width = new(1.0, GridUnitType.Star); timeControl.cold_min.Width = new(0.0); timeControl.cold_sep1.Width = new(0.0); timeControl.cold_sep2.Width = new(0.0); timeControl.cold_sep1.MinWidth = 0.0; timeControl.cold_sep2.MinWidth = 0.0; timeControl.cold_sec.Width = new(0.0); timeControl.hour.Visibility = Visibility.Visible; timeControl._lastFocusTime = TimeTypes.TypeFocus.Hours; break;
					case TypeStyle.OnlyMinutes: timeControl.cold_hour.Width = new(0.0); timeControl.cold_min.Width = new(1.0, GridUnitType.Star); timeControl.cold_sep1.Width = new(0.0); timeControl.cold_sep2.Width = new(0.0); timeControl.cold_sep1.MinWidth = 0.0; timeControl.cold_sep2.MinWidth = 0.0; timeControl.cold_sec.Width = new(0.0); timeControl.min.Visibility = Visibility.Visible; timeControl._lastFocusTime = TimeTypes.TypeFocus.Minutes; break;
					case TypeStyle.OnlySeconds: timeControl.cold_hour.Width = new(0.0); timeControl.cold_min.Width = new(0.0); timeControl.cold_sec.Width = new(1.0, GridUnitType.Star); timeControl.cold_sep1.Width = new(0.0); timeControl.cold_sep2.Width = new(0.0); timeControl.cold_sep1.MinWidth = 0.0; timeControl.cold_sep2.MinWidth = 0.0; timeControl.sec.Visibility = Visibility.Visible; timeControl._lastFocusTime = TimeTypes.TypeFocus.Second; break;
					// This style keeps the first separator and zeroes only the second separator
					// and the seconds column.
					case TypeStyle.HoursAndMinutes: timeControl.cold_hour.Width = new(1.0, GridUnitType.Star); timeControl.cold_min.Width = new(1.0, GridUnitType.Star); timeControl.cold_sep2.Width = new(0.0); timeControl.cold_sep2.MinWidth = 0.0; timeControl.cold_sec.Width = new(0.0); timeControl.hour.Visibility = Visibility.Visible; timeControl.min.Visibility = Visibility.Visible; timeControl.sep1.Visibility = Visibility.Visible; timeControl._lastFocusTime = TimeTypes.TypeFocus.Hours; break;
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new(propertyName)); }

		public TimeControl()
		{
			InitializeComponent();
			Loaded += ControlLoadded;
		}

		/// <summary>
		/// Value's default is the time of day read once when the property is registered, while the
		/// parts start at 0. On load, Value is reset from the parts unless the two already agree.
		/// </summary>
		private void ControlLoadded(object sender, RoutedEventArgs args) { if (Value != new TimeSpan(0, Hours, Minutes, Seconds)) Value = new(0, Hours, Minutes, Seconds); }

		/// <summary>
		/// Only the time of day is used. Reading gives DateTime.MinValue plus the parts, and
		/// writing ignores the date.
		/// </summary>
		public DateTime ValueDT { get => DateTime.MinValue.Add(new TimeSpan(Hours, Minutes, Seconds)); set { DateTime time = value; Hours = time.Hour; Minutes = time.Minute; Seconds = time.Second; OnPropertyChanged(nameof(ValueDT)); } }

		/// <summary>
		/// Exceptions from SetValue are written to the console and not rethrown.
		/// </summary>
		public TimeSpan Value { get => (TimeSpan)GetValue(ValueProperty); set { try { SetValue(ValueProperty, value); } catch(Exception ex) { Console.WriteLine(ex); } } }

		private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			if (obj is TimeControl timeControl)
			{
				// Whole days are folded into hours, so 1.02:30:00 gives 26 hours before clamping
				// to HourMaximum. Negative parts fall to TimeMinimum.
				int days = ((TimeSpan)e.NewValue).Days;
				int hours = ((TimeSpan)e.NewValue).Hours + (days * 24);
				if (hours > timeControl.HourMaximum) hours = timeControl.HourMaximum;
				if (hours < timeControl.TimeMinimum) hours = timeControl.TimeMinimum;
				int minutes = ((TimeSpan)e.NewValue).Minutes;
				if (minutes > timeControl.TimeMaximum) minutes = timeControl.TimeMaximum;
				if (minutes < timeControl.TimeMinimum) minutes = timeControl.TimeMinimum;
				int seconds = ((TimeSpan)e.NewValue).Seconds;
				if (seconds > timeControl.TimeMaximum) seconds = timeControl.TimeMaximum;
				if (seconds < timeControl.TimeMinimum) seconds = timeControl.TimeMinimum;
				// The flag is static, so every TimeControl shares it. While it is set,
				// OnTimeChanged does not rebuild Value from the parts being written here.
				_isUpdatedValue = true;
				if (timeControl.Hours != hours) timeControl.Hours = hours;
				if (timeControl.Minutes != minutes) timeControl.Minutes = minutes;
				if (timeControl.Seconds != seconds) timeControl.Seconds = seconds;
				_isUpdatedValue = false;
			}
		}

		private bool ValidateTime(int value)
		{
			if (value < TimeMinimum) return false;
			if (value > TimeMaximum) return false;
			return true;
		}

		private bool ValidateHour(int value)
		{
			if (value < TimeMinimum) return false;
			if (value > HourMaximum) return false;
			return true;
		}

		public int Hours
		{
			get { return (int)GetValue(HoursProperty); }
			set
			{
				// An out-of-range value is dropped and the current value is set again, so the
				// property keeps its old value.
				if (!ValidateHour(value))
				{
					int currentValue = (int)GetValue(HoursProperty);
					SetValue(HoursProperty, currentValue);
					return;
				}
				SetValue(HoursProperty, value);
			}
		}

		public int Minutes
		{
			get { return (int)GetValue(MinutesProperty); }
			set
			{
				if (!ValidateTime(value))
				{
					int currentValue = (int)GetValue(MinutesProperty);
					SetValue(MinutesProperty, currentValue);
					return;
				}
				SetValue(MinutesProperty, value);
			}
		}

		public int Seconds
		{
			get { return (int)GetValue(SecondsProperty); }
			set
			{
				if (!ValidateTime(value))
				{
					int currentValue = (int)GetValue(SecondsProperty);
					SetValue(SecondsProperty, currentValue);
					return;
				}
				SetValue(SecondsProperty, value);
			}
		}

		private static void OnTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			TimeControl timeControl = obj as TimeControl;
			if (e.Property.Name == "Hours" && timeControl != null && !timeControl.ValidateHour(timeControl.Hours))
			{
				timeControl.Hours = (int)e.OldValue;
				if (timeControl.Hours > timeControl.TimeMinimum) timeControl.Hours = timeControl.TimeMinimum;
			}
			if (e.Property.Name == "Minutes")
			{
				if (timeControl != null && !timeControl.ValidateTime(timeControl.Minutes))
				{
					timeControl.Minutes = (int)e.OldValue;
					if (timeControl.Minutes > timeControl.TimeMinimum) timeControl.Minutes = timeControl.TimeMinimum;
				}
				// Minutes of 60 or more carry into Hours, so 60 becomes 0 with one hour added. The
				// hour is added only while Hours is below 24.
				if (timeControl != null && timeControl.Minutes >= 60)
				{
					int carriedHours = timeControl.Minutes / 60;
					timeControl.Minutes -= carriedHours * 60;
					if (timeControl.Hours < 24) timeControl.Hours += carriedHours;
				}
			}
			if (e.Property.Name == "Seconds")
			{
				if (timeControl != null && !timeControl.ValidateTime(timeControl.Seconds))
				{
					timeControl.Seconds = (int)e.OldValue;
					if (timeControl.Seconds > timeControl.TimeMinimum) timeControl.Seconds = timeControl.TimeMinimum;
				}
				// With the default TimeMaximum of 60, a seconds value of exactly 60 passes
				// validation. It rolls to 0 and adds a minute, which can in turn carry into Hours.
				if (timeControl != null && timeControl.Seconds == 60)
				{
					timeControl.Seconds = 0;
					timeControl.Minutes++;
				}
			}
			// This is skipped while OnValueChanged writes the parts. Otherwise each part change
			// pushes the combined time back into Value.
			if (timeControl != null && !_isUpdatedValue)
			{
				TimeSpan timeSpan = new(timeControl.Hours, timeControl.Minutes, timeControl.Seconds);
				if (timeControl.Value != timeSpan) timeControl.Value = timeSpan;
			}
		}

		/// <summary>
		/// Steps past TimeMinimum or the maximums are rejected by the property setters, so the
		/// value stops at the ends.
		/// </summary>
		private void MoveTime(TimeTypes.TypeFocus part = TimeTypes.TypeFocus.Hours, bool isDown = false)
		{
			switch (part)
			{
				case TimeTypes.TypeFocus.Second:
					if (!isDown) Seconds++;
					if (isDown) Seconds--;
					break;
				case TimeTypes.TypeFocus.Minutes:
					if (!isDown) Minutes++;
					if (isDown) Minutes--;
					break;
				case TimeTypes.TypeFocus.Hours:
					if (!isDown) Hours++;
					if (isDown) Hours--;
					break;
				default: return;
			}
		}

		private void BtnUp_Click(object sender, RoutedEventArgs e) { MoveTime(_lastFocusTime); }

		private void BtnDown_Click(object sender, RoutedEventArgs e) { MoveTime(_lastFocusTime, isDown: true); }

		private void Hour_GotFocus(object sender, RoutedEventArgs e)
		{
			_lastFocusTime = (TimeTypes.TypeFocus)((TextBox)sender).Tag;
			TaskScheduler fromCurrentSynchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
			// The wait runs on a pool thread and SelectAll runs back on the UI thread about 200 ms
			// later. This way the selection comes after the click that gave focus has placed the
			// caret.
			Task.Factory.StartNew(delegate { Thread.Sleep(200); }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).ContinueWith(delegate { (sender as TextBox).SelectAll(); }, CancellationToken.None, TaskContinuationOptions.None, fromCurrentSynchronizationContext);
		}

		private void Min_GotFocus(object sender, RoutedEventArgs e)
		{
			_lastFocusTime = (TimeTypes.TypeFocus)((TextBox)sender).Tag;
			TaskScheduler fromCurrentSynchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
			Task.Factory.StartNew(delegate { Thread.Sleep(200); }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).ContinueWith(delegate { (sender as TextBox).SelectAll(); }, CancellationToken.None, TaskContinuationOptions.None, fromCurrentSynchronizationContext);
		}

		private void Sec_GotFocus(object sender, RoutedEventArgs e)
		{
			_lastFocusTime = (TimeTypes.TypeFocus)((TextBox)sender).Tag;
			TaskScheduler fromCurrentSynchronizationContext = TaskScheduler.FromCurrentSynchronizationContext();
			Task.Factory.StartNew(delegate { Thread.Sleep(200); }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).ContinueWith(delegate { (sender as TextBox).SelectAll(); }, CancellationToken.None, TaskContinuationOptions.None, fromCurrentSynchronizationContext);
		}

		private void Tb_PreviewKeyDown(object sender, KeyEventArgs args)
		{
			bool isDown = false;
			if (args.Key == Key.Down) isDown = true;
			if (args.Key is Key.Down or Key.Up)
			{
				if (((TextBox)sender).Tag is TimeTypes.TypeFocus t) MoveTime(t, isDown);
			}
		}

		private void Time_TextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox tb = sender as TextBox;
			// Text that parses as an int, including one with a leading sign, is left unchanged
			// here. Range checks happen in the property setters.
			if (!int.TryParse(tb.Text, out int _))
			{
				string text = tb.Text;
				// Non-numeric text under two characters is cleared, and longer text has its
				// non-digits stripped, so "1a" becomes "1". Setting Text raises this handler
				// again.
				if (text.Length < 2) tb.Text = string.Empty;
				else
				{
					Regex regex = new("\\D");
					tb.Text = regex.Replace(text, "");
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// HourMaximum defaults to int.MaxValue, so hours have no upper bound unless it is set.
		/// TimeMaximum defaults to 60, not 59.
		/// </summary>
		public static readonly DependencyProperty HourMaximumProperty = DependencyProperty.Register("HourMaximum", typeof(int), typeof(TimeControl), new UIPropertyMetadata(int.MaxValue, OnHourMaximumChanged));

		public static readonly DependencyProperty TimeMaximumProperty = DependencyProperty.Register("TimeMaximum", typeof(int), typeof(TimeControl), new UIPropertyMetadata(60, OnTimeMaximumChanged));

		public static readonly DependencyProperty TimeMinimumProperty = DependencyProperty.Register("TimeMinimum", typeof(int), typeof(TimeControl), new UIPropertyMetadata(0, OnTimeMinimumChanged));

		public static readonly DependencyProperty StyleTimeProperty = DependencyProperty.Register("StyleTime", typeof(TypeStyle), typeof(TimeControl), new UIPropertyMetadata(TypeStyle.All, OnTypeStyleChanged));

		public static bool _isUpdatedValue = false;

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(TimeSpan), typeof(TimeControl), new UIPropertyMetadata(DateTime.Now.TimeOfDay, OnValueChanged));

		public static readonly DependencyProperty HoursProperty = DependencyProperty.Register("Hours", typeof(int), typeof(TimeControl), new UIPropertyMetadata(0, OnTimeChanged));

		public static readonly DependencyProperty MinutesProperty = DependencyProperty.Register("Minutes", typeof(int), typeof(TimeControl), new UIPropertyMetadata(0, OnTimeChanged));

		public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register("Seconds", typeof(int), typeof(TimeControl), new UIPropertyMetadata(0, OnTimeChanged));

		/// <summary>
		/// Before any box has had focus, the buttons step seconds.
		/// </summary>
		private TimeTypes.TypeFocus _lastFocusTime = TimeTypes.TypeFocus.Second;

		[Obfuscation]
		public enum TypeStyle
		{
			All,
			OnlyHours,
			OnlyMinutes,
			OnlySeconds,
			HoursAndMinutes
		}
	}
}
