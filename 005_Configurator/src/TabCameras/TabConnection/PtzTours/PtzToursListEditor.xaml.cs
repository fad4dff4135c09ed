/*
 * Code-behind of the tour list editor control; it only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    /// <summary>
    /// Interaction logic for PtzToursListEditor.xaml
    /// </summary>
    public partial class PtzToursListEditor : UserControl
    {
        public PtzToursListEditor()
        {
            // Builds the element tree declared in the paired XAML.
            InitializeComponent();
        }
    }
}
