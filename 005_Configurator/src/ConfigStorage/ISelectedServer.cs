using System.Windows.Controls;
using Gardalor.Config;

namespace Configurator.ConfigStorage
{
	public interface ISelectedServer
	{
		/// <summary>
		/// Returns the server the user currently has selected in the list.
		/// </summary>
		SecServer GetSelectedServer();
		/// <summary>
		/// Servers listed in the WPF control, exposed as its item collection.
		/// </summary>
		ItemCollection GetServers { get; }

		/// <summary>
		/// Deals with server adding button status,
		/// if user is not administrator server adding is prohibited 
		/// </summary>
		void SetAddingEnabled( bool isEnabled );
	}
}
