/*
 * Allows reverting an update only when the server's update state is BackupCreationError or Error;
 * every other state gives false.
 */
using Gardalor.ServerUpdate;
using GUISDK;

namespace Configurator.ServerUpdate
{
    internal class ServerUpdateStateToRevertPossibleConvereter : ValueConverter<ServerUpdateStates, bool>
    {
        protected override bool Convert(ServerUpdateStates value)
        {
            return value == ServerUpdateStates.BackupCreationError || value == ServerUpdateStates.Error;
        }
    }
}
