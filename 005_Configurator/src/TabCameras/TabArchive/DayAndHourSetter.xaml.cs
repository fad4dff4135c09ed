/*
 * Lets the user type a number of days into the Days text box and keeps that number in step with
 * the two-way bindable Current property. Current is -1 by default, and that value means no value.
 * When Current is set from outside, the new value is written into the text box with the
 * _initialized guard on, so the text handler does not parse it back. Text edits are parsed into
 * Current: empty text gives -1, and a trailing separator waits for more digits. Focus leaving the
 * text box re-parses the text, and focus leaving the whole control raises the bubbling
 * UserControlLostFocus event.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gardalor.GUI;

namespace Configurator.TabCameras.TabArchive
{
	public partial class DayAndHourSetter
	{
		public DayAndHourSetter()
		{
			InitializeComponent();
			IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
		}

		/// <summary>
		/// Min, Max and Current bind two-way by default and start at -1.
		/// </summary>
		public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double), typeof(DayAndHourSetter), new FrameworkPropertyMetadata(-1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double), typeof(DayAndHourSetter), new FrameworkPropertyMetadata(-1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty CurrentProperty = DependencyProperty.Register("Current", typeof(double), typeof(DayAndHourSetter), new FrameworkPropertyMetadata(-1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentPropertyChanged));
		public static readonly RoutedEvent UserControlLostFocusEvent = EventManager.RegisterRoutedEvent("UserControlLostFocus", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DayAndHourSetter));

		/// <summary>
		/// Set only while code writes to the text box itself; the text-changed and lost-focus
		/// handlers return early while it is true.
		/// </summary>
		private bool _initialized;

		public double Min 
		{
			get { return (double)GetValue(MinProperty); }
			set { SetValue(MinProperty, value); }
		}

		public double Max 
		{
			get { return (double)GetValue(MaxProperty); }
			set { SetValue(MaxProperty, value); }
		}

		public double Current 
		{
			get { return (double)GetValue(CurrentProperty); }
			set { SetValue(CurrentProperty, value); }
		}

		public event RoutedEventHandler UserControlLostFocus
		{
            add { AddHandler(UserControlLostFocusEvent, value); }
            remove { RemoveHandler(UserControlLostFocusEvent, value); }
		}

		private static void OnCurrentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			var dayAndHourSetter = (DayAndHourSetter)obj;
			var currentValueInDouble = (double)args.NewValue;
			// Negative values, such as the -1 default, leave the text box untouched.
			if (currentValueInDouble < 0)
			{
				return;
			}

			dayAndHourSetter._initialized = true;
			dayAndHourSetter.Current = currentValueInDouble;
			// The invariant culture always writes a dot, so 2.5 appears as "2.5".
			var currentValueInString = currentValueInDouble.ToString(CultureInfo.InvariantCulture);
			dayAndHourSetter.Days.Text = currentValueInString;
			dayAndHourSetter._initialized = false;
		}

		/// <summary>
		/// Swallows the main keyboard's minus key so a sign cannot be typed into the days field.
		/// </summary>
		private void DayAndHourSetter_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.OemMinus)
			{
				e.Handled = true;
			}
		}

		private void InputBase_OnValueChanged(object sender, TextChangedEventArgs textChangedEventArgs)
		{
			var textBox = sender as FilteredTextBox;
			if (textBox == null || _initialized)
			{
				return;
			}

			// Clearing the field sets Current to the -1 "no value" marker rather than 0.
			if (Days.Text == string.Empty)
			{
				Current = -1;
				return;
			}

			if (Days.Text.Length > 0)
			{
				var lastCharacter = Days.Text[Days.Text.Length - 1];
				// Text such as "3." or "3," is left unparsed so the user can keep typing decimals;
				// Current keeps its previous value.
				if (lastCharacter == '.' || lastCharacter == ',')
				{
					return;
				}
			}

			double dayInDoubleFormat;
			// Commas become dots before parsing with the invariant culture, so "1,5" and "1.5"
			// both read as 1.5; a failed parse gives 0.
			double.TryParse(Days.Text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out dayInDoubleFormat);

			if (dayInDoubleFormat < 0)
			{
				// Replaces the text with "0" under the guard so this handler is not re-entered by
				// its own edit.
				_initialized = true;
				textBox.Text = "0";
				_initialized = false;
			}

			var receivedDaysValue = dayInDoubleFormat;
			Current = receivedDaysValue;
		}

		/// <summary>
		/// Commits text the change handler skipped. For example, "3." parses to 3 here, while empty
		/// text parses to 0, not -1.
		/// </summary>
		private void InputBase_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (!(sender is FilteredTextBox) || _initialized)
			{
				return;
			}

			double dayInDoubleFormat;
			double.TryParse(Days.Text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out dayInDoubleFormat);
			var receivedDaysValue = dayInDoubleFormat;
			Current = receivedDaysValue;
		}

		private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var oldIsKeyboardFocusWithinValue = (bool)e.OldValue;
			var newIsKeyboardFocusWithinValue = (bool)e.NewValue;
			// Only the change from focus inside to focus outside raises the event; moving focus
			// among child elements does not.
			if (oldIsKeyboardFocusWithinValue && !newIsKeyboardFocusWithinValue)
			{
				RaiseEvent(new RoutedEventArgs(UserControlLostFocusEvent, this));
			}
		}
	}
}
