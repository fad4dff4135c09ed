/*
 * Code-behind for a WPF user control that only loads its markup; what it shows comes from that
 * markup and its DataContext.
 */
using System.Windows.Controls;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Логика взаимодействия для UsbKeysAvailableSelector.xaml
    /// </summary>
    public partial class UsbKeysAvailableSelector : UserControl
    {
        #region Constructors

        public UsbKeysAvailableSelector()
        {
            InitializeComponent();
        }

        #endregion
    }
}
