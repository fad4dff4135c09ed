namespace Configurator.TabCameras
{
    using System.Windows;
    using System.Windows.Input;
    using Localization.Strings.Configurator;
    using ChannelsConfigEditorStrings = Localization.Strings.Configurator.ChannelsConfigEditor;

    /// <summary>
    /// Routed commands for the channel tree. They are created once in the static constructor, with
    /// localized display text and a fixed name per command.
    /// </summary>
    public class ChannelTreeCommands
    {
        /// <summary>
        /// Each command name matches its property name, so bindings that look up a command by name
        /// resolve to the same object.
        /// </summary>
        static ChannelTreeCommands()
        {
            OpenChannelsState = new RoutedUICommand(ChannelTab.OpenChannelsState, "OpenChannelsState", typeof (ChannelTreeCommands));
            AddChannel = new RoutedUICommand(ChannelsConfigEditorStrings.AddChannelMenuItem, "AddChannel", typeof (ChannelTreeCommands));
            CamDiscovery = new RoutedUICommand(ChannelsConfigEditorStrings.CameraSearchTitle, "CamDiscovery", typeof(ChannelTreeCommands));
            AddSecObject = new RoutedUICommand(ChannelsConfigEditorStrings.AddSecurityObjectMenuItem, "AddSecObject", typeof(ChannelTreeCommands));
        }

        public static RoutedUICommand CamDiscovery { get; }
        public static RoutedUICommand AddChannel { get; }
        public static RoutedUICommand AddSecObject { get; }
        public static RoutedUICommand OpenChannelsState { get; }
    }
}
