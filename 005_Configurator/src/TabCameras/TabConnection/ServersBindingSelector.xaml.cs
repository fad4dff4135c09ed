using System.Windows;
using Gardalor.Config;
using System.Windows.Controls;
using Gardalor.Misc;
using Configurator.RoutedCommands;
using System.Windows.Media.Animation;
using Localization.Strings.Configurator;
using System.Timers;
using Configurator.Common;
using CallevelGorizontSDK.Gorizont.Configurator;
using Gardalor.Config.Actions.MotionDetection;
using CommonTools;


namespace Configurator.TabCameras.TabConnection
{
  internal partial class ServersBindingSelector : UserControl
  {
    /// <summary>
    /// Has no code-behind logic of its own beyond building the visual tree.
    /// </summary>
    public ServersBindingSelector()
    {
      InitializeComponent();
    }
  }
}
