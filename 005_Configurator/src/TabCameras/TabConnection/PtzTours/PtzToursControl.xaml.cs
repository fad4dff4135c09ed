/*
 * Code-behind of the tours control; it only loads the control's XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    /// <summary>
    /// Interaction logic for PtzToursControl.xaml
    /// </summary>
    public partial class PtzToursControl : UserControl
    {
        public PtzToursControl()
        {
            // Builds the element tree declared in the paired XAML.
            InitializeComponent();
        }
    }
}
