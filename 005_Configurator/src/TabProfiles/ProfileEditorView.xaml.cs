using System.Windows.Controls;

namespace Configurator.TabProfiles
{
    /// <summary>
    /// Interaction logic for ProfileEditorView.xaml
    /// </summary>
    internal partial class ProfileEditorView : UserControl
    {
        public ProfileEditorView()
        {
            // Only builds the XAML-defined content.
            InitializeComponent();
        }
    }
}
