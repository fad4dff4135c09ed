/*
 * Shows a modal dialog that binds a sensor or relay to a channel and an alarm input or output
 * number. The helper fills the dialog's fields, builds the channel tree from the IO-enabled
 * channels, and preselects the current channel. On OK it writes the results back through its ref
 * parameters. The dialog's own code limits the number box to at most two numeric characters typed
 * in, and on its button it closes the window with a true result.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK;
using GUISDK.Controls;
using GUISDK.Helpers;
using GUISDK.Themes;
using GUISDK.Styles;
using Strings = Localization.Strings.Configurator.SensorOrRelayToCameraBinder;



namespace Configurator.TabPlans
{
	/// <summary>
	/// Логика взаимодействия для SensorOrRelayToCameraBinder.xaml
	/// </summary>
	internal partial class SensorOrRelayToCameraBinder
	{
		
		public SensorOrRelayToCameraBinder()
		{
			InitializeComponent();
			
		}

		/// <summary>
		/// Char.IsNumber also accepts Unicode numerals outside 0–9. An empty string passes.
		/// </summary>
		bool AreAllValidNumericChars(string str)
		{
			return str.All(Char.IsNumber);
		}

		private void NumberSelectorBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{

			// Once the box holds two characters, all typed input is rejected. For example, with
			// "12" any further key press is ignored.
			if (NumberSelectorBox.Text.Length > 1)
			{
				e.Handled = true;
			} else
			{
				e.Handled = !AreAllValidNumericChars(e.Text);
			}
		}

		/// <summary>
		/// Setting DialogResult to true makes ShowDialog in the helper return true.
		/// </summary>
		private void OnButtonClick(object sender, RoutedEventArgs e)
		{
			var window = AncestorHelper.FindAncestor<Window>(this);
			window.DialogResult = true;
			window.Close();
		}
	}

	internal static class SensorOrRelayToCameraBinderHelper
	{
		public static bool ShowAdjustingDialog(Visual owner, ChannelsConfig chConf, ElementTypeToAdjust elementTypeToAdjust, ref string name, ref Guid channeldId, ref int value)
		{
			// An empty name is replaced with a default before the dialog opens, so the caller sees
			// the new name even if the method returns false.
			if (string.IsNullOrEmpty(name))
			{
				name = elementTypeToAdjust == ElementTypeToAdjust.Sensor
				? Strings.NewSensor
				: Strings.NewRelay;
			}

			var sensorOrRelayToCameraBinder = new TabPlans.SensorOrRelayToCameraBinder
			{
				NameTextBox = { Text = name },
				NumberSelectorBox = { Text = value.ToString(CultureInfo.InvariantCulture) },
				ChannelSelectionLabel =
					{
						Text = elementTypeToAdjust == ElementTypeToAdjust.Sensor
						? Strings.SensorChannelToBind
						: Strings.RelayChannelToBind
					},
				ValueLabel =
					{
						Text = elementTypeToAdjust == ElementTypeToAdjust.Sensor
						? Strings.AlarmInputNumber
						: Strings.AlarmOutputNumber
					}
			};

			// A ref parameter cannot be used inside a lambda, so its value is copied to a local
			// first.
			var selectedChannelId = channeldId;
			// Only channels with IO processing turned on are passed to the tree builder.
			var sensorsID = chConf.SecChannels.Where(channel => channel.IsIOProcessingOn).Select(channel =>
				channel.Id).ToList();
			var cBuilder = new ChannelsTreeBuilder(false, true);
			cBuilder.BuildChannelsTree(sensorOrRelayToCameraBinder.ChannelsTree, chConf.RootSecObject, sensorsID);
			// When no node's Id matches the current channel, the tree opens with nothing selected.
			var selectedItem = sensorOrRelayToCameraBinder.ChannelsTree.GetRoot().GetNodesByPredicate(
				iter => iter is ChannelTreeViewModel && ((ChannelTreeViewModel)iter).Description.Id == selectedChannelId, true).FirstOrDefault();
			if (selectedItem != null)
			{
				sensorOrRelayToCameraBinder.ChannelsTree.SetSelectedNode(selectedItem, true);
			}

			var window = new Window
			{
				MinWidth = 400,
				Height = 500,
				Style = StyleDictionary.WindowStyle,
				Background = StyleDictionary.WhiteBrush,
				Title =
					elementTypeToAdjust == ElementTypeToAdjust.Sensor
					? Strings.BindingSensorToChannel
					: Strings.BindingRelayToChannel,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				SizeToContent = SizeToContent.Width,
				ShowInTaskbar = false,
				ResizeMode = ResizeMode.NoResize,
				Owner = owner.FindAncestor<Window>(),
				Content = sensorOrRelayToCameraBinder
			};
			WindowStyleDependencyObject.SetMinimizeEnabled(window, false);

			var result = window.ShowDialog();

			// ShowDialog returns a nullable bool, so both a null and a false result lead to the
			// final return of false.
			if (result == true)
			{
				// The selection is read from the tree builder, not from the tree control.
				var selectedNode = cBuilder.SelectedItem;
				if (selectedNode == null)
				{
					McMessageBox.Show(owner,
						elementTypeToAdjust == ElementTypeToAdjust.Sensor
						? Strings.SensorChannelNotFoundErrorText
						: Strings.RelayChannelNotFoundErrorText,
						Strings.ChannelNotFoundErrorCaption, McMessageBoxButton.OK,
						MessageBoxType.Error);
					return false;
				}

				int outValue;
				// Empty or non-numeric text gives 0. Both value and name are written before the
				// folder check, so they change even when that check then fails.
				value = int.TryParse(sensorOrRelayToCameraBinder.NumberSelectorBox.Text, out outValue) ? outValue : 0;
				name = sensorOrRelayToCameraBinder.NameTextBox.Text;

				var descriptor = selectedNode as ChannelTreeViewModel;
				// A node that is not a channel view model, or one that describes a SecObject, is
				// treated as a folder and rejected.
				if (descriptor == null || descriptor.Description is SecObject)
				{
					McMessageBox.Show(owner,
						elementTypeToAdjust == ElementTypeToAdjust.Sensor
						? Strings.CantBindSensorWithFolder
						: Strings.CantBindRelayWithFolder,
						Strings.ChannelNotFoundErrorCaption, McMessageBoxButton.OK,
						MessageBoxType.Error);
					return false;
				}
				// channeldId changes only on this success path.
				channeldId = descriptor.Description.Id;
				return true;
			}
			return false;
		}

		
	}
}
