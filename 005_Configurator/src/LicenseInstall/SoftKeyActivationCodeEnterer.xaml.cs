/*
 * Code-behind for a WPF user control that only loads its markup; all behaviour comes from that
 * markup and its DataContext.
 */
using System.Windows.Controls;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Логика взаимодействия для SoftKeyActivationCodeEnterer.xaml
    /// </summary>
    public partial class SoftKeyActivationCodeEnterer : UserControl
    {
        #region Constructors

        public SoftKeyActivationCodeEnterer()
        {
            InitializeComponent();
        }

        #endregion
    }
}
