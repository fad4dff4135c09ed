using System;

namespace Gardalor.ClientServer.Watchdog
{
    /// <summary>What the configurator asks of the watchdog board on a server's port.</summary>
    public enum WatchdogRequestAction
    {
        /// <summary>The board's information (WatchdogInfo).</summary>
        GetInfo,
        /// <summary>Resets the board.</summary>
        Reset,
        /// <summary>The name of the port the server finds the board on (string).</summary>
        Autosearch
    }

    /// <summary>A request to the watchdog board of a server (the server's settings screen).</summary>
    [Serializable]
    public class WatchdogRequest : SingleObjectRequest
    {
        public WatchdogRequest(string serverUrl, AuthInfo authInfo, string portName, WatchdogRequestAction action)
            : base(serverUrl, Guid.Empty, authInfo)
        {
            PortName = portName;
            Action = action;
        }

        /// <summary>A request without a port (the server looks for the board itself).</summary>
        public WatchdogRequest(string serverUrl, AuthInfo authInfo, WatchdogRequestAction action)
            : this(serverUrl, authInfo, null, action)
        {
        }

        public string PortName { get; private set; }

        public WatchdogRequestAction Action { get; private set; }
    }

    /// <summary>Sends a request as the configurator's screens do: the answer, or the server's error as an exception.</summary>
    public static class WatchdogRequestSending
    {
        public static object Send(this SingleObjectRequest request)
        {
            return ServerRequestSender.Send(request);
        }
    }
}
