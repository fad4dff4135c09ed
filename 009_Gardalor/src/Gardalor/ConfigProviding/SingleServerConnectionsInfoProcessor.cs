using System;
using System.Collections.Generic;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding.Requests;

namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// When the servers of the system last reached the config storage, and the storage's time (the servers list's
    /// storage status): a single server is its own storage and reaches it now.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class GetTimedServersConnectionsInfoRequestProcessor : SingleObjectRequestProcessor<GetTimedServersConnectionsInfoRequest, TimedServersConnectionsInfo>
    {
        private readonly ISingleServerConfigReader _reader;

        public GetTimedServersConnectionsInfoRequestProcessor(ISingleServerConfigReader reader)
        {
            _reader = reader;
        }

        protected override TimedServersConnectionsInfo ProcessAndGetResult(GetTimedServersConnectionsInfoRequest request)
        {
            var now = DateTime.UtcNow;
            return new TimedServersConnectionsInfo(now, new Dictionary<Guid, DateTime> { { _reader.TryGetServerId(), now } });
        }
    }
}
