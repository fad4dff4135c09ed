/*
 * Code-behind of the tour editor control; it only loads the control's XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    /// <summary>
    /// Interaction logic for PtzTourEditor.xaml
    /// </summary>
    public partial class PtzTourEditor : UserControl
    {
        public PtzTourEditor()
        {
            // Builds the element tree declared in the paired XAML.
            InitializeComponent();
        }
    }
}
