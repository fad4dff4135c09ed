/*
 * Code-behind for the group properties view; it only loads the view's XAML markup.
 */
using System.Windows.Controls;

namespace Configurator.TabPermissions.Masters
{
    /// <summary>
    /// Логика взаимодействия для GroupPropertiesView.xaml
    /// </summary>
    public partial class GroupPropertiesView : UserControl
    {
        public GroupPropertiesView()
        {
            InitializeComponent();
        }
    }
}
