/*
 * Defines the routed UI commands of the channel tree editor as static singletons. The static
 * constructor builds each one from a localized label, a fixed command name and this class as
 * owner. Read-only properties hand out those same instances, so XAML bindings and code handlers
 * that refer to a property match by reference. The commands carry no input gestures and no logic;
 * what they do is decided by whatever command bindings handle them.
 */
using System.Windows.Input;

namespace Configurator
{
    public class ChannelTreeCommands
    {
        /// <summary>
        /// Each field is assigned once by the static constructor and afterwards only read through
        /// its property.
        /// </summary>
        private static RoutedUICommand camDiscovery;
        private static RoutedUICommand addChannel;
        private static RoutedUICommand addSecObject;
        private static RoutedUICommand delElement;
        private static RoutedUICommand saveChannelsConfig;
        private static RoutedUICommand loadChannelsConfig;
        private static RoutedUICommand moveUp;
        private static RoutedUICommand moveDown;
        private static RoutedUICommand expandAll;
        private static RoutedUICommand collapseAll;
        private static readonly RoutedUICommand rename;
        private static RoutedUICommand openInBrowser;

        /// <summary>
        /// Labels are read from the localization strings when the type is first touched, so a later
        /// change of those strings does not update the Text of commands already created.
        /// </summary>
        static ChannelTreeCommands()
        {

            // The label becomes the command's Text, which a menu item bound to the command shows
            // as its header when no header is set.
            addChannel = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.AddChannelMenuItem,
                "AddChannel",
                typeof(ChannelTreeCommands));

            // Created after addChannel but exposed first; the order of creation does not matter
            // because each command is independent of the others.
            camDiscovery = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.CameraSearchTitle,
                "CamDiscovery",
                typeof(ChannelTreeCommands));

            addSecObject = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.AddSecurityObjectMenuItem,
                "AddSecObject",
                typeof(ChannelTreeCommands));

            delElement = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.DeleteMenuItem,
                "DelElement",
                typeof(ChannelTreeCommands));

            saveChannelsConfig = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.SaveChannelsConfigMenuItem,
                "SaveChannelsConfig",
                typeof(ChannelTreeCommands));

            loadChannelsConfig = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.LoadChannelsConfigMenuItem,
                "LoadChannelsConfig",
                typeof(ChannelTreeCommands));

            moveUp = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.MoveUpMenuItem,
                "MoveUp",
                typeof(ChannelTreeCommands));

            moveDown = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.MoveDownMenuItem,
                "MoveDown",
                typeof(ChannelTreeCommands));
            expandAll = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.ExpandAllMenuItem,
                "ExpandAll",
                typeof(ChannelTreeCommands));

            collapseAll = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.CollapseAllMenuItem,
                "CollapseAll",
                typeof(ChannelTreeCommands));

            // Unlike the other fields, rename is readonly, which works because a static
            // constructor may assign static readonly fields.
            rename = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.RenameMenuItem,
                "Rename",
                typeof(ChannelTreeCommands));

            openInBrowser = new RoutedUICommand(
                Localization.Strings.Configurator.ChannelsConfigEditor.OpenInBrowserMenuItem,
                "OpenInBrowser",
                typeof(ChannelTreeCommands));
        }

        /// <summary>
        /// Each getter returns the instance created in the static constructor, so repeated reads
        /// give the same object.
        /// </summary>
        public static RoutedUICommand CamDiscovery
        {
            get
            {
                return camDiscovery;
            }
        }

        public static RoutedUICommand AddChannel
        {
            get
            {
                return addChannel;
            }
        }

        public static RoutedUICommand AddSecObject
        {
            get
            {
                return addSecObject;
            }
        }

        public static RoutedUICommand DelElement
        {
            get
            {
                return delElement;
            }
        }

        public static RoutedUICommand SaveChannelsConfig
        {
            get
            {
                return saveChannelsConfig;
            }
        }

        public static RoutedUICommand LoadChannelsConfig
        {
            get
            {
                return loadChannelsConfig;
            }
        }

        public static RoutedUICommand MoveUp
        {
            get
            {
                return moveUp;
            }
        }

        public static RoutedUICommand MoveDown
        {
            get
            {
                return moveDown;
            }
        }

        /// <summary>
        /// ExpandAll and CollapseAll are separate commands rather than one toggle, so each needs
        /// its own handler and CanExecute.
        /// </summary>
        public static RoutedUICommand ExpandAll
        {
            get
            {
                return expandAll;
            }
        }

        public static RoutedUICommand CollapseAll
        {
            get
            {
                return collapseAll;
            }
        }

        public static RoutedUICommand Rename
        {
            get
            {
                return rename;
            }
        }

        /// <summary>
        /// Because the static constructor runs before the first property read, a getter cannot
        /// return an unassigned field.
        /// </summary>
        public static RoutedUICommand OpenInBrowser
        {
            get
            {
                return openInBrowser;
            }
        }
    }
}
