/*
 * Owner, reserved and replication server ids of a channel; each may be null.
 */
using System;

namespace Gardalor.ClientServer.Rest.Objects.Channels
{
    [Serializable]
    public class RestServerBindingsSettings
    {
        public Guid? OwnerServerId;
        public Guid? ReservedServerId;
        public Guid? ReplicationServerId;
    }
}
