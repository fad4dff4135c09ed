/*
 * Code-behind for a WPF user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Configurator.TabPermissions
{
	public partial class ExpandedToggleButton : UserControl
	{
		public ExpandedToggleButton()
		{
			InitializeComponent();
		}
	}
}
