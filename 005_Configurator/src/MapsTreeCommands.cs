/*
 * Defines four routed UI commands for the maps tree: move up, move down, rename and delete. Each
 * is created once in a static field with localized text from the MapsConfigEditor strings, a fixed
 * command name and this class as owner. Each property returns that same instance every time, so
 * command bindings and the controls that raise a command refer to one object.
 */
using System.Windows.Input;
using Localization.Strings.Configurator;

namespace Configurator
{
    /// <summary>
    /// Команды для дерева карт
    /// </summary>
    public class MapsTreeCommands
    {
        /// <summary>
        /// The first argument is the text shown to the user, the second the command name.
        /// </summary>
        private static RoutedUICommand moveUp = new RoutedUICommand(Localization.Strings.Configurator.MapsConfigEditor.MoveUp, "MoveUp", typeof(MapsTreeCommands));
        /// <summary>
        /// Команда "вверх"
        /// </summary>
        public static RoutedUICommand MoveUp
        {
            get { return moveUp; }
        }

        private static RoutedUICommand moveDown = new RoutedUICommand(Localization.Strings.Configurator.MapsConfigEditor.MoveDown, "MoveDown", typeof(MapsTreeCommands));
        /// <summary>
        /// Команда "вниз"
        /// </summary>
        public static RoutedUICommand MoveDown
        {
            get { return moveDown; }
        }

        private static RoutedUICommand rename = new RoutedUICommand(Localization.Strings.Configurator.MapsConfigEditor.Rename, "Rename", typeof(MapsTreeCommands));
        /// <summary>
        /// Команда "переименовать"
        /// </summary>
        public static RoutedUICommand Rename
        {
            get { return rename; }
        }

        private static RoutedUICommand delete = new RoutedUICommand(Localization.Strings.Configurator.MapsConfigEditor.Delete, "Delete", typeof(MapsTreeCommands));
        /// <summary>
        /// Команда "удалить"
        /// </summary>
        public static RoutedUICommand Delete
        {
            get { return delete; }
        }
    }
}
