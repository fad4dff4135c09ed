/*
 * Code-behind for the alternate group editor view; it loads its XAML.
 */
using System.Windows.Controls;

namespace Configurator.TabPermissions.Masters
{
    public partial class UltraGroupEditorView
    {
        public UltraGroupEditorView()
        {
            InitializeComponent();
        }
    }
}
