/*
 * Async watchdog operations: fetch info or reset on a named port, and autosearch returning a
 * string.
 */
using Gardalor.ClientServer.Watchdog;
using System.Threading.Tasks;

namespace Configurator.TabServers.WatchdogSettings
{
    interface IWatchdogSettingsModel
    {
        Task<WatchdogInfo> SendInfoRequestAsync(string portName);
        Task SendResetRequestAsync(string portName);
        Task<string> SendAutosearchRequestAsync();
    }
}
