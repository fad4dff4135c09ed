/*
 * Code-behind of the preset list editor control; it only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    /// <summary>
    /// Interaction logic for PtzPresetsListEditor.xaml
    /// </summary>
    public partial class PtzPresetsListEditor : UserControl
    {
        public PtzPresetsListEditor()
        {
            // Builds the element tree declared in the paired XAML.
            InitializeComponent();
        }
    }
}
