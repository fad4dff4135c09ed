/*
 * Code-behind for the apply-settings view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Configurator.TabApplying
{
	public partial class ApplyingConfigView : UserControl
	{
		public ApplyingConfigView()
		{
			this.InitializeComponent();
		}
	}
}
