/*
 * Code-behind for the washer settings view, which only loads its markup.
 */
using System.Windows.Controls;

namespace Configurator.TabCameras.TabConnection
{
	public partial class WasherSettings
	{
		public WasherSettings()
		{
			InitializeComponent();
		}
	}
}
