/*
 * Immutable progress report pairing the id of the target server with a progress value, both fixed
 * at construction.
 */
using System;

namespace Configurator.ServerUpdate
{
    internal class SendPacketToServerProgress
    {
        public Guid TargetServerId { get; }

        public int Progress { get; }

        public SendPacketToServerProgress(Guid targetServerId, int progress)
        {
            TargetServerId = targetServerId;
            Progress = progress;
        }
    }
}
