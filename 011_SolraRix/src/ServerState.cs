/*
 * Public mutable flags describing a server's running and availability state, plus its info.
 */
using Gardalor.ClientServer;

namespace SolraRix
{
    internal sealed class ServerState
    {
        public bool IsRunning;
        public bool IsAvailable;
        public bool WasAvailableAtleastOnce;
        public ServerInfo ServerInfo;
    }
}
