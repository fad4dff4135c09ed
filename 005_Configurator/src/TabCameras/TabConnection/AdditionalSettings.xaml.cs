/*
 * Code-behind for a user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace Configurator.TabCameras.TabConnection
{
    public partial class AdditionalSettings : UserControl
    {
        public AdditionalSettings()
        {
            InitializeComponent();
        }
    }
}
