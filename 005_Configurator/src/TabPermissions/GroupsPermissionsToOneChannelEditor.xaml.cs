/*
 * Code-behind for a WPF user control that only loads its XAML layout when it is constructed.
 */
namespace Configurator.TabPermissions
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for GroupsPermissionsToOneChannelEditor.xaml
    /// </summary>
    public partial class GroupsPermissionsToOneChannelEditor : UserControl
    {
        public GroupsPermissionsToOneChannelEditor()
        {
            this.InitializeComponent();
        }
    }
}
