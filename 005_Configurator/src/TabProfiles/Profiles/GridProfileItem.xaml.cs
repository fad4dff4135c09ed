/*
 * Code-behind for the GridProfileItem control; its constructor only loads the XAML through
 * InitializeComponent, and it has no other logic.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Localization;
using TextBox = System.Windows.Controls.TextBox;

namespace Configurator.TabProfiles.Profiles
{
    /// <summary>
    /// Interaction logic for GridProfileItem.xaml
    /// </summary>
    internal partial class GridProfileItem
    {
        public GridProfileItem()
        {
            InitializeComponent();
        }
    }
}
