/*
 * Code-behind for a WPF user control that only loads its markup; everything it shows comes from
 * that markup and its DataContext.
 */
using System.Windows.Controls;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Логика взаимодействия для ChoiceTryOnlineAgainOrOffline.xaml
    /// </summary>
    public partial class ChoiceTryOnlineAgainOrOffline : UserControl
    {
        #region Constructors

        public ChoiceTryOnlineAgainOrOffline()
        {
            InitializeComponent();
        }

        #endregion
    }
}
