/*
 * Code-behind for the archive settings editor view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Configurator.TabCameras.TabArchive
{
    public partial class ArchiveSettingsEditor : UserControl
    {
        public ArchiveSettingsEditor()
        {
            InitializeComponent();
        }
    }
}
