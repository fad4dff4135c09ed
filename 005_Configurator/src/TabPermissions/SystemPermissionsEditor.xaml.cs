/*
 * Code-behind for a WPF user control whose constructor only loads the XAML layout.
 */
namespace Configurator.TabPermissions
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SystemPermissionsEditor.xaml
    /// </summary>
    public partial class SystemPermissionsEditor : UserControl
    {
        public SystemPermissionsEditor()
        {
            this.InitializeComponent();
        }
    }
}
