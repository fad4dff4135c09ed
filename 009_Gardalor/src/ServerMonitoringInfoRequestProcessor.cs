using System.Linq;
using System.Net;
using System.Text;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Gardalor.Monitoring;
using Newtonsoft.Json;

/// <summary>
/// "/serverinfo": the server's state as the monitoring agent on its machine reads it (054's ServerInfoPoller, every
/// 2 s, without a login): a ServerMonitoringInfo as JSON, the server's id, its name in the configuration and its version.
/// </summary>
[RawRequestProcessorRegInfo(RequestName = "serverinfo", NeedAuth = false, RequestProcessorType = typeof(ServerMonitoringInfoRequestProcessor))]
class ServerMonitoringInfoRequestProcessor : RequestProcessorBase
{
    private readonly ISingleServerConfigReader _singleServerConfigReader;

    public ServerMonitoringInfoRequestProcessor(ISingleServerConfigReader singleServerConfigReader)
    {
        _singleServerConfigReader = singleServerConfigReader;
    }

    public override void ProcessRequest()
    {
        var serverId = ServerContext.GetServerId();
        var config = _singleServerConfigReader.TryGetSingleServerConfig()?.Config;
        var server = config?.Servers.FirstOrDefault(s => s.Id == serverId);
        var info = new ServerMonitoringInfo
        {
            ServerId = serverId,
            ServerName = server?.Name,
            ServerVersion = ApplicationInfo.GetVersionInfo().GetFullVersion()
        };
        var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(info));
        Response.StatusCode = (int)HttpStatusCode.OK;
        Response.ContentType = "application/json; charset=utf-8";
        Response.ContentLength64 = bytes.Length;
        Response.OutputStream.Write(bytes, 0, bytes.Length);
    }
}
