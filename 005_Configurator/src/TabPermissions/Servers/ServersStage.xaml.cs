/*
 * Code-behind for the servers stage view; it only loads the content defined in XAML.
 */
using System.Windows.Controls;

namespace Configurator.TabPermissions.Servers
{
    /// <summary>
    /// Логика взаимодействия для ServersStage.xaml
    /// </summary>
    public partial class ServersStage : UserControl
    {
        public ServersStage()
        {
            InitializeComponent();
        }
    }
}
