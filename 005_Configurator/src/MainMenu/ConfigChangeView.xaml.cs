/*
 * Code-behind for the config-change view; the constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Configurator.MainMenu
{
    /// <summary>
    /// Interaction logic for ConfigChangeView.xaml
    /// </summary>
    public partial class ConfigChangeView
    {
        public ConfigChangeView()
        {
            InitializeComponent();
        }
    }
}
