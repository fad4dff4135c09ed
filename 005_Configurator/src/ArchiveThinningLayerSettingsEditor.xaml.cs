/*
 * A user control for one archive-thinning layer that exposes its checkbox, depth setter and FPS
 * box to the owner. It raises a bubbling UserControlLostFocus routed event when keyboard focus
 * leaves the control as a whole, so a parent can react once per editor.
 */
using System.Windows;
using System.Windows.Controls;
using Configurator.TabCameras.TabArchive;


namespace Configurator
{
	/// <summary>
	/// Interaction logic for ArchiveThinningLayerSettingsEditor.xaml
	/// </summary>
	public partial class ArchiveThinningLayerSettingsEditor : UserControl
	{
		#region properties

		public CheckBox CheckBoxLayer
		{
			get { return CheckBoxLayerEnabled; }
		}
		
		public DayAndHourSetter DayAndHourSetter
		{
			get { return DeepnessEditor; }
		}

		public TextBox FpsText
		{
			get { return FpsTextBlock; }
		}

		#endregion

		public event RoutedEventHandler UserControlLostFocus
		{
			add
			{
				AddHandler(UserControlLostFocusEvent, value);
			}
			remove
			{
				RemoveHandler(UserControlLostFocusEvent, value);
			}
		}

		/// <summary>
		/// Registered once for the type; bubbling lets any ancestor handle the event for every
		/// editor instance below it.
		/// </summary>
		public static readonly RoutedEvent UserControlLostFocusEvent =
			EventManager.RegisterRoutedEvent("UserControlLostFocus", RoutingStrategy.Bubble,
				typeof (RoutedEventHandler), typeof (ArchiveThinningLayerSettingsEditor));

		public ArchiveThinningLayerSettingsEditor()
		{
			InitializeComponent();
			IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
		}

		private void OnIsKeyboardFocusWithinChanged(object sender,
			DependencyPropertyChangedEventArgs e)
		{
			// Fires only when IsKeyboardFocusWithin goes from true to false, so moving focus
			// between child elements inside the control raises nothing.
			if ((bool)e.OldValue && !(bool) e.NewValue)
			{
				RaiseEvent(new RoutedEventArgs(UserControlLostFocusEvent, this));
			}
		}
	}
}
