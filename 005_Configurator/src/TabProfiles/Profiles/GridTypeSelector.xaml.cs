using System.Windows.Controls;

namespace Configurator.TabProfiles.Profiles
{
	/// <summary>
	/// Логика взаимодействия для GridTypeSelector.xaml
	/// </summary>
	internal partial class GridTypeSelector : UserControl
	{
		/// <summary>
		/// Markup-only control; it has no logic of its own.
		/// </summary>
		public GridTypeSelector()
		{
			InitializeComponent();
		}
	}
}
