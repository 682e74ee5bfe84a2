/*
 * A WPF user control for picking a time of day from three combo boxes (hour 01 to 12, minute 00 to
 * 59, AM or PM) and exposing it as the SelectedDateTime dependency property. The hour, minute and
 * AM/PM text is the working state. DateTimeValue and TimeSpanValue convert between that text and
 * 24-hour values. A combo selection change runs ResetTime, which writes SelectedDateTime. That
 * property's change callback writes the value back into the combos and raises SelectedTimeChanged.
 * Up/down buttons, arrow keys and the mouse wheel all step whichever combo has focus.
 */
namespace WPFWindow {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// Interaction logic for ucTimePicker.xaml
	/// </summary>
	public partial class ucTimePicker : UserControl {

		public ucTimePicker() {
			this.InitializeComponent();
			// Hours start at 1, so the list is "01" to "12". Minutes start at 0, giving 60
			// entries, "00" to "59".
			this.cmbHour.DataContext   = this.GetTimeValues(1, 12);
			this.cmbMinute.DataContext = this.GetTimeValues(59);
			this.cmbType.DataContext   = new[] { "AM", "PM" };
		}

		public event DependencyPropertyChangedEventHandler SelectedTimeChanged;

		public static readonly DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register("SelectedDateTime", typeof(DateTime?), typeof(ucTimePicker), new UIPropertyMetadata(null, SelectedChanged));


		/// <summary>
		/// Runs through the property metadata, so it also fires when a binding or style sets the
		/// value without passing through the CLR setter.
		/// </summary>
		private static void SelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			var control = sender as ucTimePicker;
			control.DateTimeValue = control.SelectedDateTime;
			control.OnSelectedTimeChanged(e);

		}

		private void OnSelectedTimeChanged(DependencyPropertyChangedEventArgs e) {
			if (this.SelectedTimeChanged != null)
				this.SelectedTimeChanged(this, e);
		}

		public DateTime? SelectedDateTime {
			get { return this.GetValue(SelectedDateTimeProperty) as DateTime?; }
			set {
				DateTime? oldValue = this.SelectedDateTime;
				this.SetValue(SelectedDateTimeProperty, value);
				OnPropertyChanged(new DependencyPropertyChangedEventArgs(SelectedDateTimeProperty, oldValue, value));
			}
		}

		/// <summary>
		/// Reads the combo text as a 12-hour clock and returns a 24-hour time on 1 January of year
		/// 1. For example, "03", "15", "PM" gives 15:15, and "12", "30", "AM" gives 00:30. If any
		/// of the three texts is empty, the result is null.
		/// </summary>
		public DateTime? DateTimeValue {
			get {
				string hours = this.cmbHour.Text;
				string minutes = this.cmbMinute.Text;
				string amPm = this.cmbType.Text;

				if (!string.IsNullOrEmpty(hours) && !string.IsNullOrEmpty(minutes) && !string.IsNullOrEmpty(amPm)) {
					int hrs = Convert.ToInt32(hours);
					int mins = Convert.ToInt32(minutes);
					if (amPm == "PM" && hrs < 12)
						hrs += 12;
					else if (amPm == "AM" && hrs == 12)
						hrs = 0;
					DateTime time = new DateTime(1, 1, 1, hrs, mins, 0);
					return time;
				} else {
					return null;
				}
			}
			set {
				var dateTime = value;
				if (dateTime != null) {
					// The "hh:mm:tt" pattern gives text such as "03:05:PM" for 15:05. Splitting on
					// ':' yields hour, minute and designator, and only a three-part result is
					// applied.
					string time = dateTime.Value.ToString("hh:mm:tt");
					string[] pieces = time.Split(':', ' ');
					if (pieces.Length == 3) {
						this.cmbHour.Text = pieces[0];
						this.cmbMinute.Text = pieces[1];
						this.cmbType.Text = pieces[2];
					}
				} else {
					// A null value clears all three selections.
					this.cmbHour.SelectedIndex = -1;
					this.cmbMinute.SelectedIndex = -1;
					this.cmbType.SelectedIndex = -1;
				}
			}
		}

		public TimeSpan? TimeSpanValue {
			get {
				var dateTime = this.DateTimeValue;
				if (dateTime != null) {

					// The date part is year 1, day 1, which is zero ticks, so the ticks equal the
					// time of day. For example, 15:15 becomes a TimeSpan of 15:15.
					return new TimeSpan(dateTime.Value.Ticks);
				} else {
					return null;
				}
			}
			set {
				var timeSpan = value;
				// A null TimeSpan leaves the combos unchanged, unlike DateTimeValue, which clears
				// them.
				if (timeSpan != null) {
					this.DateTimeValue = new DateTime(timeSpan.Value.Ticks);
				}
			}
		}

		private void Image_MouseDown(object sender, MouseButtonEventArgs e) {
			this.cmbHour.Focus();
		}

		private void btnDown_Click(object sender, RoutedEventArgs e) {
			// If no combo has focus, the returned box has an empty name, so none of the branches
			// below run.
			var control = this.GetControlWithFocus();

			string controlName = control.Name;
			if ("cmbHour".Equals(controlName)) {
				this.ChangeHours(false);
			} else if ("cmbMinute".Equals(controlName)) {
				this.ChangeMinutes(false);
			} else if ("cmbType".Equals(controlName)) {
				this.ToggleAmPm();
			}
		}

		private void btnUp_Click(object sender, RoutedEventArgs e) {
			var control = this.GetControlWithFocus();

			string controlName = control.Name;
			if ("cmbHour".Equals(controlName)) {
				this.ChangeHours(true);
			} else if ("cmbMinute".Equals(controlName)) {
				this.ChangeMinutes(true);
			} else if ("cmbType".Equals(controlName)) {
				this.ToggleAmPm();
			}
		}

		private void txtAmPm_PreviewTextInput(object sender, TextCompositionEventArgs e) {
			e.Handled = true;
		}

		private void txt_KeyUp(object sender, KeyEventArgs e) {
			if (Key.Up.Equals(e.Key)) {
				// The null event args are never read by the button handlers.
				this.btnUp_Click(this, null);
			} else if (Key.Down.Equals(e.Key)) {
				this.btnDown_Click(this, null);
			}
		}

		private void txt_MouseWheel(object sender, MouseWheelEventArgs e) {
			if (e.Delta > 0) {
				this.btnUp_Click(this, null);
			} else {
				this.btnDown_Click(this, null);
			}
		}

		private void txt_PreviewKeyUp(object sender, KeyEventArgs e) {
			TextBox textBox = (TextBox)sender;

			// This is true for empty text too, and then TryParse leaves value at 0.
			bool allSelected = textBox.Text.All(char.IsNumber);
			if (!allSelected) {
				e.Handled = true;
				return;
			}

			int value;
			int.TryParse(textBox.Text, out value);

			if ("txtHours".Equals(textBox.Name) && value > 12) {
				EnforceLimits(e, textBox);
			} else if ("txtMinutes".Equals(textBox.Name) && value > 59) {
				EnforceLimits(e, textBox);
			}
		}

		/// <summary>
		/// Returns zero-padded strings from 0 through valueLimit inclusive.
		/// </summary>
		private IList<string> GetTimeValues(int valueLimit) {
			IList<string> returnValue = new List<string>();

			for (int i = 0; i <= valueLimit; i++)
				returnValue.Add(i.ToString("00"));
			return returnValue;
		}

		private IList<string> GetTimeValues(int startval, int valueLimit) {
			IList<string> returnValue = new List<string>();

			for (int i = startval; i <= valueLimit; i++)
				returnValue.Add(i.ToString("00"));
			return returnValue;
		}

		private void ChangeHours(bool isUp) {
			// Wraps around at the ends: up from 12 gives 1, and down from 1 gives 12. Empty hour
			// text makes Convert.ToInt32 throw.
			int hours = Convert.ToInt32(this.cmbHour.Text);

			if (isUp) {
				hours++;
				if (hours == 13) {
					hours = 1;
				}
			} else {
				hours--;
				if (hours == 0) {
					hours = 12;
				}
			}

			this.cmbHour.Text = Convert.ToString(hours);
		}

		private void ChangeMinutes(bool isUp) {
			int minutes = Convert.ToInt32(this.cmbMinute.Text);

			if (isUp) {
				minutes++;
				if (minutes == 60) {
					minutes = 0;
				}
			} else {
				minutes--;
				if (minutes == -1) {
					minutes = 59;
				}
			}

			// Pads to two digits to match the list entries, so 5 becomes "05".
			string targetValue = Convert.ToString(minutes);
			if (minutes < 10) {
				targetValue = "0" + Convert.ToString(minutes);
			}

			this.cmbMinute.Text = targetValue;
		}

		/// <summary>
		/// Removes every copy of the digit just typed. For example, "13" after typing 3 becomes
		/// "1". If nothing is left, as with "77" after 7, the text becomes that single digit.
		/// </summary>
		private static void EnforceLimits(KeyEventArgs e, TextBox textBox) {
			string keyValue = GetEnteredValue(e.Key);

			string existingText = textBox.Text.Replace(keyValue, "");
			if (string.IsNullOrEmpty(existingText)) {
				existingText = keyValue;
			}
			textBox.Text = existingText;
			e.Handled = true;
		}

		private ComboBox GetControlWithFocus() {
			ComboBox returnValue = new ComboBox();

			if (this.cmbHour.IsFocused) {
				returnValue = this.cmbHour;
			} else if (this.cmbMinute.IsFocused) {
				returnValue = this.cmbMinute;
			} else if (this.cmbType.IsFocused) {
				returnValue = this.cmbType;
			}

			return returnValue;
		}

		/// <summary>
		/// Maps top-row and numeric-keypad digit keys to their digit; any other key yields an empty
		/// string.
		/// </summary>
		private static string GetEnteredValue(Key key) {
			string returnValue = string.Empty;

			switch (key) {
				case Key.D0:
				case Key.NumPad0:
					returnValue = "0";
					break;
				case Key.D1:
				case Key.NumPad1:
					returnValue = "1";
					break;
				case Key.D2:
				case Key.NumPad2:
					returnValue = "2";
					break;
				case Key.D3:
				case Key.NumPad3:
					returnValue = "3";
					break;
				case Key.D4:
				case Key.NumPad4:
					returnValue = "4";
					break;
				case Key.D5:
				case Key.NumPad5:
					returnValue = "5";
					break;
				case Key.D6:
				case Key.NumPad6:
					returnValue = "6";
					break;
				case Key.D7:
				case Key.NumPad7:
					returnValue = "7";
					break;
				case Key.D8:
				case Key.NumPad8:
					returnValue = "8";
					break;
				case Key.D9:
				case Key.NumPad9:
					returnValue = "9";
					break;
				default:
					break;
			}
			return returnValue;
		}

		private void ToggleAmPm() {
			// Any text other than "AM", including empty text, becomes "AM".
			if ("AM".Equals(this.cmbType.Text)) {
				this.cmbType.Text = "PM";
			} else {
				this.cmbType.Text = "AM";
			}
		}

		private void ResetTime() {
			DateTime? dt = null;

			// Uses SelectedItem rather than Text. An unselected combo gives null, which converts
			// to 0.
			int hh = Convert.ToInt32(this.cmbHour.SelectedItem);
			int mm = Convert.ToInt32(this.cmbMinute.SelectedItem);
			string selection = Convert.ToString(cmbType.SelectedItem);

			switch (selection) {
				case "PM":
					// For example, 3 PM becomes 15, 12 PM stays 12, and 12 AM becomes 0.
					if (hh != 12)
						hh = (hh + 12) % 24;
					break;
				case "AM":
					if (hh == 12)
						hh = (hh + 12) % 24;
					break;
			}
			// Only hour and minute come from the combos. The date, seconds and milliseconds of an
			// existing value are kept.
			if (SelectedDateTime != null) {
				DateTime d = SelectedDateTime.Value;
				dt = new DateTime(d.Year, d.Month, d.Day, hh, mm, d.Second, d.Millisecond);
			} else {
				dt = new DateTime(1, 1, 1, hh, mm, 0);
			}
			SelectedDateTime = dt;
		}

		private void cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
			ResetTime();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e) {
			// Copies the current SelectedDateTime into the combos when the control loads.
			var tempDateTime = this.SelectedDateTime;
			this.DateTimeValue = tempDateTime;
		}
	}
}
