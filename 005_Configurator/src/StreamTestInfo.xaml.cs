/*
 * Holds the StreamTestInfo user control, whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

using Gardalor.GUI;
using Gardalor.Config;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for StreamTestInfo.xaml
    /// </summary>
    public partial class StreamTestInfo : UserControl
    {
        public StreamTestInfo()
        {
            InitializeComponent();
        }
    }
}
