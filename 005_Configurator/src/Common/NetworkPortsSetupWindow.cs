using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Configurator.Common;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Configurator.TabCameras.NetworkPortsSetup.View;
using Configurator.TabCameras.NetworkPortsSetup.ViewModel;

namespace Configurator
{
    /// <summary>
    /// The older camera editor's window of a camera's external ports: TabCameras' ports setup (its view and view
    /// model) with OK and Cancel; PortsSaved hands on the ports that OK kept.
    /// </summary>
    internal class NetworkPortsSetupWindow : Window
    {
        public event EventHandler<PortsSavedEventArgs> PortsSaved;

        public void Initialize(INetworkPortAvailabilityCheckerFactory checkerFactory, IEnumerable<NetworkPortDescription> portDescriptions)
        {
            // The view model writes the kept ports to the settings it gets; they are handed on from there.
            var settings = new ChannelConnectionSettings(new SecChannel());
            var vm = new NetworkPortsSetupViewModel(settings, checkerFactory.Create(settings.SecChannel), portDescriptions, new UserInteractiveService());
            vm.CloseRequested += ok =>
            {
                if (ok)
                {
                    PortsSaved?.Invoke(this, new PortsSavedEventArgs(settings.ExternalNetworkPorts));
                }
                DialogResult = ok;
            };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(8) };
            buttons.Children.Add(new Button { Content = "OK", MinWidth = 80, IsDefault = true, Command = vm.OkCommand });
            buttons.Children.Add(new Button { Content = "Cancel", MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), Command = vm.CancelCommand });
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(new NetworkPortsSetupView { DataContext = vm });
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        internal class PortsSavedEventArgs : EventArgs
        {
            public PortsSavedEventArgs(Dictionary<int, ExternalNetworkPortInfo> value)
            {
                Value = value;
            }

            public Dictionary<int, ExternalNetworkPortInfo> Value { get; }
        }
    }
}
