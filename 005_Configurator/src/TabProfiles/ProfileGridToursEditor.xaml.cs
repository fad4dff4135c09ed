using System.Windows.Controls;

namespace Configurator.TabProfiles
{
    /// <summary>
    /// Interaction logic for ProfileGridToursEditor.xaml
    /// </summary>
    internal partial class ProfileGridToursEditor
    {
        public ProfileGridToursEditor()
        {
            // Only builds the XAML-defined content.
            InitializeComponent();
        }
    }
}
