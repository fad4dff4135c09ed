/*
 * Reports how the configurator was started and whether processes named after the client or the
 * standalone app are running, and asks a running application to start the client. Process checks
 * look processes up by name and treat a failed lookup as not running. StartClient does not launch
 * a process itself. It writes a StartClientStandaloneNotify event into an interprocess exchange
 * file under the client config paths, and it logs any failure instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Gardalor.GUI;

namespace Configurator.Common
{
    internal class ApplicationInfoProvider : IApplicationInfoProvider
    {
        private readonly bool _runFromStandalone;

        public ApplicationInfoProvider(bool runFromStandalone)
        {
            _runFromStandalone = runFromStandalone;
        }

        public bool IsRunFromStandalone() =>
            _runFromStandalone;

        public bool IsClientLaunched() =>
            IsProcessLaunched(ConfiguratorConstants.Client);

        public bool IsStandaloneLaunched() =>
            IsProcessLaunched(ConfiguratorConstants.Standalone);

        public void StartClient()
        {
            try
            {
                var exchangePathProvider = new IpcExchangePathProvider(new ClientConfigRootPathProvider().ConfigPaths);
                var interproccessEventsExchange = new InterproccessEventsExchange(exchangePathProvider, "scexchange.bin");
                interproccessEventsExchange.SendEvent(new StartClientStandaloneNotify());
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred while trying to start the client");
            }
        }

        public bool IsRunFromStandaloneAndClientOrStandaloneLaunched()
        {
            // Both process lookups run before the combined check, so they are done even when the
            // standalone flag is false.
            var isClientLaunched = IsClientLaunched();
            var isStandaloneLaunched = IsStandaloneLaunched();

            //Если редактор был вызван из "Stadnalone" и хотя бы одно приложение запущено из следующих: "Client" или "Stadnalone",
            return IsRunFromStandalone() && (isClientLaunched || isStandaloneLaunched);
        }

        private static bool IsProcessLaunched(string processName)
        {
            try
            {
                var processes = Process.GetProcessesByName(processName);
                // True when at least one process with this name exists; zero matches give false.
                return processes.Any();
            }
            catch(InvalidOperationException e)
            {
                Logger.Error(e, "There are problems accessing the performance counter API's used to get process information. This exception is specific to Windows NT, Windows 2000, and Windows XP");
                // A failed lookup counts as not running, so callers see false instead of an
                // exception.
                return false;
            }
        }
    }
}
