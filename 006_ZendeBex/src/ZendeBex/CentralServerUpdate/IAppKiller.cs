/*
 * Contract for a bulk KillAll reporting success, and RebootMachine taking arguments.
 */
namespace ZendeBex.CentralServerUpdate
{
    internal interface IAppKiller
    {
        bool KillAll();
        void RebootMachine(string cmdArgs);
    }
}
