using System;
using Gardalor.ClientServer;
using Gardalor.Config;

/// <summary>
/// The server's replication state for its settings editor (ReplicationInfoRequest): the running server host's
/// replication info, after its manual replication is switched on or off when the request says so; configurators and
/// superusers only.
/// </summary>
[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
public class ReplicationInfoRequestProcessor : SingleObjectRequestProcessor<ReplicationInfoRequest, ReplicationInfo>
{
    private readonly IAuthorizator _authorizator;

    public ReplicationInfoRequestProcessor(IAuthorizator authorizator)
    {
        _authorizator = authorizator;
    }

    protected override Exception _ValidateRequestSafe(ReplicationInfoRequest request)
    {
        if (_authorizator.CanConfigure(request.AuthInfo) || _authorizator.AuthenticateSuperUser(request.AuthInfo))
            return null;
        return new ServerAccessDeniedException(GetType().Name);
    }

    protected override ReplicationInfo ProcessAndGetResult(ReplicationInfoRequest request)
    {
        var host = ServerHost.CurrentHost;
        if (request.IsEnableManualReplication.HasValue)
            host.SetManualReplicationEnabled(request.IsEnableManualReplication.Value);
        return host.GetReplicationInfo();
    }
}
