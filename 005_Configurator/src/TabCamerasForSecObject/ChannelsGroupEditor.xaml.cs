using System.Windows.Controls;

namespace Configurator.TabCamerasForSecObject
{
	/// <summary>
	/// Interaction logic for ChannelsGroupEditor.xaml
	/// </summary>
	public partial class ChannelsGroupEditor : UserControl
	{
		/// <summary>
		/// Empty shell control with no content or logic of its own.
		/// </summary>
		public ChannelsGroupEditor()
		{
			InitializeComponent();
		}
	}
}
