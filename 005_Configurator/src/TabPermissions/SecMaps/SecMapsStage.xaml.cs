/*
 * Code-behind for the secmaps stage view; it only loads the content defined in XAML.
 */
using System.Windows.Controls;

namespace Configurator.TabPermissions.SecMaps
{
    /// <summary>
    /// Логика взаимодействия для SecMapsStage.xaml
    /// </summary>
    public partial class SecMapsStage : UserControl
    {
        public SecMapsStage()
        {
            InitializeComponent();
        }
    }
}
