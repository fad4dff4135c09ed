/*
 * Wraps a layer editor whose day setter and fps text box are exposed as properties, filters typed
 * fps text to digits and dots, and raises a bubbling UserControlLostFocus routed event. The event
 * fires both when keyboard focus leaves the whole control and when the control is unloaded. On a
 * focus loss, it also pushes the fps text box's text into its bound source.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Configurator.TabCameras.TabArchive
{
	public partial class ArchiveThinningLayerSettingsEditor
	{
		/// <summary>
		/// Bubbling routed event, so handlers on ancestor elements receive it as well as handlers
		/// added through UserControlLostFocus.
		/// </summary>
		public static readonly RoutedEvent UserControlLostFocusEvent = EventManager.RegisterRoutedEvent("UserControlLostFocus", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ArchiveThinningLayerSettingsEditor));

		public DayAndHourSetter DayAndHourSetter
		{
			get { return DeepnessEditor; }
		}

		public System.Windows.Controls.TextBox FpsText
		{
			get { return FpsTextBlock; }
		}

		public event RoutedEventHandler UserControlLostFocus
		{
            add { AddHandler(UserControlLostFocusEvent, value); }
            remove { RemoveHandler(UserControlLostFocusEvent, value); }
		}

		public ArchiveThinningLayerSettingsEditor()
		{
			InitializeComponent();
			IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
			Unloaded += OnUnloaded;
		}

		/// <summary>
		/// Raising the lost-focus event on unload gives listeners the same signal when the control
		/// leaves the tree without a focus change.
		/// </summary>
		private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
		{
			RaiseEvent(new RoutedEventArgs(UserControlLostFocusEvent, this));
		}

		private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var oldIsKeyboardFocusWithinValue = (bool)e.OldValue;
			var newIsKeyboardFocusWithinValue = (bool)e.NewValue;
			// Only the change from focus inside to focus outside counts, so moving focus between
			// child controls raises nothing.
			if (oldIsKeyboardFocusWithinValue && !newIsKeyboardFocusWithinValue)
			{
				RaiseEvent(new RoutedEventArgs(UserControlLostFocusEvent, this));
				// Pushes the current text into the bound property; the null-conditional skips this
				// when the text box has no binding.
				BindingExpression be = FpsText.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
				be?.UpdateSource();
			}
		}

        void FilterNumbersInTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9\\.]");
            bool isNumeric = regex.IsMatch(e.Text);
            bool tooLong = FpsText.Text.Length > 5;
			bool doubleSeparator = e.Text.Contains(".") && FpsText.Text.Contains(".");
            // Handled = true rejects the typed input. With "12.5" already present, typing "." is
            // rejected as a second separator. Once the text is longer than five characters, for
            // example "123456", any further input is rejected.
            e.Handled = !isNumeric | tooLong | doubleSeparator ; //set the event to handled
        }
	}
}
