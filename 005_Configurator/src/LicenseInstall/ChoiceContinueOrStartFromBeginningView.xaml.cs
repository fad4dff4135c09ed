/*
 * Code-behind for a WPF user control that only loads its markup; its behaviour comes from that
 * markup and the DataContext it is given.
 */
using System.Windows.Controls;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Логика взаимодействия для ChoiceContinueOrStartFromBeginningView.xaml
    /// </summary>
    public partial class ChoiceContinueOrStartFromBeginningView : UserControl
    {
        #region Constructors

        public ChoiceContinueOrStartFromBeginningView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
