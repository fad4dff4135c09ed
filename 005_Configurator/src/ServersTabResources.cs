/*
 * Supplies server-tab icons and a loading indicator by loading a XAML resource dictionary from a
 * pack URI and casting the keyed entry to the expected WPF type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Configurator
{
    public class ServersTabResources
    {

        private readonly Uri _source = new Uri("pack://application:,,,/LtvGorizontConfigurator;component/src/ConfigStorage/ServersTabResources.xaml",UriKind.RelativeOrAbsolute);

        public Path ServerIcon()
        {
            // Each call creates a new ResourceDictionary from the URI, so the entry is looked up
            // afresh every time.
            return (Path)new ResourceDictionary {Source = _source}["ServerIcon"];
        }
        public Path ServerHasIssueIcon()
        {
            return (Path)new ResourceDictionary { Source = _source }["ServerHasIssueIcon"];
        }
        public Path CrownIcon()
        {
            return (Path)new ResourceDictionary { Source = _source }["CrownIcon"];
        }
        public Viewbox Loading()
        {
            return (Viewbox)new ResourceDictionary { Source = _source }["Loading"];
        }
    }
}
