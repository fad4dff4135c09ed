/*
 * Code-behind for a XAML user control that only loads its markup through InitializeComponent and
 * has no logic of its own.
 */
using System.Windows;
using Gardalor.Config;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Localization.Strings.Configurator;
using System.Timers;
using Configurator.Common;
using CommonTools;


namespace Configurator.TabCameras.TabConnection
{
  internal partial class ServersBindingSelector : UserControl
  {
    public ServersBindingSelector()
    {
      InitializeComponent();
    }
  }
}
