/*
 * Code-behind for the help view; its constructor only runs InitializeComponent to load the
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.TextFormatting;


namespace Configurator.TabCameras.TabConnection
{
	/// <summary>
	/// Interaction logic for HelpView.xaml
	/// </summary>

	public partial class HelpView : UserControl, IComponentConnector
	{
		public HelpView()
		{
			InitializeComponent();
		}
	}
}
