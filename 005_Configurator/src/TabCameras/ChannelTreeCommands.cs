/*
 * Declares four routed UI commands for the channels config editor. Each is created once in the
 * static constructor with localized text, a fixed command name and this class as owner, so XAML
 * and code bind to the same static instances.
 */
namespace Configurator.TabCameras
{
    using System.Windows;
    using System.Windows.Input;
    using Localization.Strings.Configurator;
    using ChannelsConfigEditorStrings = Localization.Strings.Configurator.ChannelsConfigEditor;

    public class ChannelsConfigEditorCommands
    {
        /// <summary>
        /// Get-only static properties can be assigned only here, before any of them is first read.
        /// </summary>
        static ChannelsConfigEditorCommands()
        {
            OpenChannelsState = new RoutedUICommand(ChannelTab.OpenChannelsState, "OpenChannelsState", typeof (ChannelsConfigEditorCommands));
            AddChannel = new RoutedUICommand(ChannelsConfigEditorStrings.AddChannelMenuItem, "AddChannel", typeof (ChannelsConfigEditorCommands));
            CamDiscovery = new RoutedUICommand(ChannelsConfigEditorStrings.CameraSearchTitle, "CamDiscovery", typeof(ChannelsConfigEditorCommands));
            AddSecObject = new RoutedUICommand(ChannelsConfigEditorStrings.AddSecurityObjectMenuItem, "AddSecObject", typeof(ChannelsConfigEditorCommands));
        }

        public static RoutedUICommand CamDiscovery { get; }
        public static RoutedUICommand AddChannel { get; }
        public static RoutedUICommand AddSecObject { get; }
        public static RoutedUICommand OpenChannelsState { get; }
    }
}
