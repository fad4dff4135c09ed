/*
 * Defines move up, move down, rename and delete routed UI commands for the templates tree. The
 * texts reuse the MapsConfigEditor strings, but the owner type is this class, so these are
 * separate instances from the commands of the same names in MapsTreeCommands. A binding for one
 * does not handle the other. Each static field is created once and its property always returns it.
 */
using System.Windows.Input;
using Localization.Strings.Configurator;

namespace Configurator
{
    /// <summary>
    /// Команды для дерева шаблонов
    /// </summary>
    public class TemplatesTreeCommands
    {
        private static RoutedUICommand moveUp = new RoutedUICommand(Localization.Strings.Configurator.MapsConfigEditor.MoveUp, "MoveUp", typeof(TemplatesTreeCommands));
        /// <summary>
        /// Команда "вверх"
        /// </summary>
        public static RoutedUICommand MoveUp
        {
            get { return moveUp; }
        }

        private static RoutedUICommand moveDown = new RoutedUICommand(Localization.Strings.Configurator.MapsConfigEditor.MoveDown, "MoveDown", typeof(TemplatesTreeCommands));
        /// <summary>
        /// Команда "вниз"
        /// </summary>
        public static RoutedUICommand MoveDown
        {
            get { return moveDown; }
        }

        private static RoutedUICommand rename = new RoutedUICommand(Localization.Strings.Configurator.MapsConfigEditor.Rename, "Rename", typeof(TemplatesTreeCommands));
        /// <summary>
        /// Команда "переименовать"
        /// </summary>
        public static RoutedUICommand Rename
        {
            get { return rename; }
        }

        private static RoutedUICommand delete = new RoutedUICommand(Localization.Strings.Configurator.MapsConfigEditor.Delete, "Delete", typeof(TemplatesTreeCommands));
        /// <summary>
        /// Команда "удалить"
        /// </summary>
        public static RoutedUICommand Delete
        {
            get { return delete; }
        }
    }
}
