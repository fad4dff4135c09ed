/*
 * Builds single-object requests for watchdog info and reset on a named port, and for autosearch,
 * which needs no port.
 */
using System.Windows;
using Gardalor;
using Gardalor.ClientServer;

namespace Configurator.TabServers.WatchdogSettings
{
    interface IWatchdogRequestsFactory
    {
        SingleObjectRequest CreateWatchdogInfoRequest(string portName);
        SingleObjectRequest CreateWatchdogResetRequest(string portName);
        SingleObjectRequest CreateWatchdogAutosearchRequest();
    }
}
