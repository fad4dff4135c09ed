/*
 * Code-behind for the grid types stage view; it only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Configurator.TabPermissions.GridTypes
{
    public partial class GridTypesStage : UserControl
    {
        public GridTypesStage()
        {
            InitializeComponent();
        }
    }
}
