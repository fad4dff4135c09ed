using System.Windows.Controls;

namespace Configurator.MainMenu
{
    /// <summary>
    /// Interaction logic for NoRightsView.xaml
    /// </summary>
    public partial class NoRightsView
    {
        /// <summary>
        /// The XAML holds only an empty grid, and this code-behind only loads it.
        /// </summary>
        public NoRightsView()
        {
            InitializeComponent();
        }
    }
}
