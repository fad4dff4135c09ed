/*
 * Code-behind for a user control that only loads its markup and has no logic of its own.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Controls;
using System.Windows.Markup;
using Gardalor.Config;
using GUISDK.GuiEngine;

namespace Configurator.TabServers.MultiServerInfo
{
    public partial class MultiServerCamerasBinding : UserControl
    {
        public MultiServerCamerasBinding()
        {
            InitializeComponent();
        }
    }
}
