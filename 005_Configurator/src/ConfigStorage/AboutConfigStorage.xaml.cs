/*
 * Code-behind for a XAML view; the constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Configurator.ConfigStorage
{
	public partial class AboutConfigStorage
	{
		public AboutConfigStorage()
		{
			InitializeComponent();
		}
	}
}
