/*
 * Binds a washer-parameters object to the view, keeps the after-wash preset checkbox in step with
 * whether a preset number is set, and closes the hosting window on request.
 */
using System.Windows;
using System.Windows.Controls;
using Gardalor.RealTimeFrameProviding;

namespace Configurator
{
	/// <summary>
	/// Interaction logic for AdjustWasherParameters.xaml
	/// </summary>
	public partial class AdjustWasherParameters
	{
		public AdjustWasherParameters()
		{
			InitializeComponent();
		}

		public void Initialize(WasherParameters washerParameters)
		{
			DataContext = washerParameters;

			// Initialize expects a BewardWasherParameters instance, because any other
			// WasherParameters type makes this cast throw; the box starts checked only when a
			// preset number is present.
			BewardWasherParameters beward = (BewardWasherParameters)washerParameters;
			chbAfterWashPreset.IsChecked = beward.AfterWashPresetNumber.HasValue;
		}

		private void chbAfterWashPreset_Unchecked(object sender, RoutedEventArgs e)
		{
			((BewardWasherParameters) DataContext).AfterWashPresetNumber = null;
		}

		private void bClose_Click(object sender, RoutedEventArgs e)
		{
			var window = Gardalor.GUI.GUIcommon.FindAncestor<Window>(this);
			window.Close();
		}
	}
}
