using System.Windows;
using System.Windows.Controls;

namespace Configurator.TabServers.OneServerInfo
{
	/// <summary>
	/// Interaction logic for ServerInfoView.xaml
	/// </summary>
	internal partial class ServerInfoView : UserControl
	{
		/// <summary>
		/// Code-behind only loads the XAML; the view has no logic of its own.
		/// </summary>
		public ServerInfoView()
		{
			InitializeComponent();
		}
	}
}
