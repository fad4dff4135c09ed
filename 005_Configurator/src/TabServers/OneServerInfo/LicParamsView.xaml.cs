using System.Windows.Controls;

namespace Configurator.TabServers.OneServerInfo
{
	/// <summary>
	/// Interaction logic for LicParamsView.xaml
	/// </summary>
	internal partial class LicParamsView: UserControl
	{
		/// <summary>
		/// Code-behind only loads the XAML layout.
		/// </summary>
		public LicParamsView()
		{
			InitializeComponent();
		}
	}
}
