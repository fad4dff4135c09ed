using System.Windows.Controls;

namespace Configurator.LicenseInstall
{
    public partial class ChoiceUsbOrSoftKey : UserControl
    {
        public ChoiceUsbOrSoftKey()
        {
            InitializeComponent();
        }
    }
}
