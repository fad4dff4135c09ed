/*
 * Defines four routed UI commands for the server tree: move up, move down, rename and configure.
 * The static constructor creates them once, with localized display text and this type as owner,
 * and they are exposed through read-only static properties.
 */
using System.Windows.Input;

namespace Configurator
{
	public class ServerTreeCommands
	{
		private static RoutedUICommand moveUp;
		private static RoutedUICommand moveDown;
		private static RoutedUICommand rename;
		private static RoutedUICommand configure;

		public static RoutedUICommand MoveUp { get { return moveUp; } }
		public static RoutedUICommand MoveDown { get { return moveDown; } }
		public static RoutedUICommand Rename { get { return rename; } }
		public static RoutedUICommand Configure { get { return configure; } }

		/// <summary>
		/// Runs before the first access to any of the properties, so the getters never return null.
		/// </summary>
		static ServerTreeCommands()
		{
			moveUp = new RoutedUICommand(Localization.Strings.Configurator.ServersConfigEditor.MoveUp, "MoveUp", typeof(ServerTreeCommands));
			moveDown = new RoutedUICommand(Localization.Strings.Configurator.ServersConfigEditor.MoveDown, "MoveDown", typeof(ServerTreeCommands));
			rename = new RoutedUICommand(Localization.Strings.Configurator.ServersConfigEditor.Rename, "Rename", typeof(ServerTreeCommands));
			configure = new RoutedUICommand(Localization.Strings.Configurator.ServersConfigEditor.Configure, "Configure", typeof(ServerTreeCommands));
		}
	}
}
