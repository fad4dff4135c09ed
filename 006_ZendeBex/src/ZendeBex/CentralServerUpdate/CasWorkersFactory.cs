using System.Linq;
using ZendeBex.Updaters;

namespace ZendeBex.CentralServerUpdate
{
    /// <summary>
    /// Picks the job of the central update from the arguments that the server passes: -safeserverupdate to the
    /// updater of a downloaded package, -serverrevert to the updater kept in a backup. Null for any other run.
    /// </summary>
    internal static class CasWorkersFactory
    {
        public const string ServerUpdateArg = "-safeserverupdate";
        public const string ServerRevertArg = "-serverrevert";

        public static ICasWorker Create(string[] args)
        {
            if (args.Contains(ServerUpdateArg))
                return new CasServerUpdateWorker(args, new ProcessServiceWindows());
            if (args.Contains(ServerRevertArg))
                return new CasServerRevertWorker(args, new ProcessServiceWindows());
            return null;
        }
    }
}
