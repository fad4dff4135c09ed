/*
 * Code-behind for the GridProfileEditor control; it only loads the XAML in its constructor and has
 * no other logic.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Gardalor.GUI;
using Configurator.Common;
using GUISDK;
using Localization;

namespace Configurator.TabProfiles.Profiles
{
    internal partial class GridProfileEditor
    {
        public GridProfileEditor()
        {
            InitializeComponent();
        }
    }
}
