namespace Gardalor.ClientServer
{
    /// <summary>Holds the state of the running server (started, blocked, without licence ...).</summary>
    public interface IServerStatesManager
    {
        ServerStates GetState();

        /// <summary>Leaves the Blocked state.</summary>
        void Unblock();
    }
}
