using System.Windows.Controls;

namespace Configurator.LicenseInstall
{
    public partial class ChoiceOnlineOrOfflineView : UserControl
    {
        public ChoiceOnlineOrOfflineView()
        {
            InitializeComponent();
        }
    }
}
