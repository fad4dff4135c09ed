/*
 * Saves the monitoring settings from a config, logs them, and in the background posts the
 * monitored servers with their enabled channels to a cloud endpoint. PushMonitoringInfo writes the
 * enabled flag and URL fields, and the background retry loop reads them through
 * ShouldStopRetrying, so a later push with different settings ends the retries of an earlier one.
 * While the storage guard reports a lock, nothing is saved, logged or sent.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Monitoring;
using Gardalor.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

public class MonitoringReporter
{
    private readonly IMonitoringGuard _storage;
    /// <summary>
    /// Volatile because the background retry loop reads it from another thread while
    /// PushMonitoringInfo writes it.
    /// </summary>
    private volatile bool _monitoringIsEnabled;
    private string _monitoringUrl;
    private readonly IMcLogger _log = Log.CurrentInstance;

    public MonitoringReporter(IMonitoringGuard a)
    {
        _storage = a;
    }

    public void PushMonitoringInfo(CommonConfig config)
    {
        if (_storage.IsStorageLocked())
        {
            return;
        }

        var res = $"Save servers monitoring info: isEnabled = {config.MonitoringInfo.MonitoringIsEnabled},";
        res += $" url = {config.MonitoringInfo.MonitoringUrl}";
        // Stored before any send starts, so loops still retrying from earlier pushes see these
        // values on their next failure.
        _monitoringIsEnabled = config.MonitoringInfo.MonitoringIsEnabled;
        _monitoringUrl = config.MonitoringInfo.MonitoringUrl;
        if (_monitoringIsEnabled)
        {
            foreach (var gu in config.MonitoringInfo.ServerForMonitoring)
            {
                var server = config.Servers.FirstOrDefault(x => x.Id == gu);
                // A server id missing from config.Servers is logged as "null" here, while the send
                // step skips it.
                var serverUrl = server == null ? "null" : server.GetServerUrl();
                res += $", server: {serverUrl}";
            }

            if (!string.IsNullOrEmpty(config.MonitoringInfo.MonitoringUrl))
            {
                SendMonitoringServersInfoAsync(config.MonitoringInfo.ServerForMonitoring, _monitoringUrl, config);
            }
        }
        else
        {
            res += ", servers: EMPTY";
            if (!string.IsNullOrEmpty(config.MonitoringInfo.MonitoringUrl))
            {
                // When monitoring is disabled, an empty server list is still posted whenever a URL
                // is set.
                SendMonitoringServersInfoAsync(new List<Guid>(), _monitoringUrl, config);
            }
        }

        _log.LogInfo(res);
    }

    private void SendMonitoringServersInfoAsync(List<Guid> servers, string serverUrl, CommonConfig config)
    {
        // The task is not awaited or returned, so the caller continues at once, and any exception
        // inside is reported through ErrorReporter.
        Task.Run(async () =>
        { 
            try
            {
                var serverInfos = new List<MonitoringServerInfo>();
                foreach (var id in servers)
                {
                    var server = config.Servers.FirstOrDefault(x => x.Id == id);
                    if (server != null)
                    {
                        var listCamera = new List<MonitoringCameraInfo>();
                        foreach (var bind in config.ChannelsBindings)
                        {
                            // ChannelsBindings maps a channel key to a binding whose ServerId ties
                            // that channel to a server.
                            if (bind.Value.ServerId == server.Id)
                            {
                                var channel = config.ChannelsConfig.GetChannel(bind.Key);
                                if (channel.IsDisabled)
                                {
                                    continue;
                                }
                                listCamera.Add(new MonitoringCameraInfo(channel.Name, channel.Ip, channel.Id));
                            }
                        }
                        serverInfos.Add(new MonitoringServerInfo(server.Name, server.GetServerUrl(), server.Id, listCamera));
                    }
                }

                var info = new MonitoringStructureInfo(config.Id, serverInfos);

                string resHash;
                // Computes a SHA-1 digest of the password as lowercase hex, two characters per
                // byte, so 20 bytes give 40 characters.
                using (var sha256 = new SHA1Managed())
                {
                    var passBytes = Encoding.UTF8.GetBytes(config.MonitoringInfo.MonitoringPass);
                    var hash = sha256.ComputeHash(passBytes);
                    resHash = string.Join("", hash.Select(b => b.ToString("x2")).ToArray());
                }
                await SendUpdatesToCloudAsync(info, serverUrl, config.MonitoringInfo.MonitoringUserName, resHash);
            }
            catch (Exception e)
            {
                ErrorReporter.Error(e, "Непредвиденная ошибка при получении данных о сервере.");
            }
        });
    }

    private async Task SendUpdatesToCloudAsync(MonitoringStructureInfo info, string url, string userName,
        string passHash)
    {
        // Repeats until a post completes without throwing or ShouldStopRetrying returns true,
        // waiting 2000 ms between attempts.
        while (true)
        {
            var data = new SerializedDataWithAuth<MonitoringStructureInfo>(userName, passHash, info);

            var json = JsonConvert.SerializeObject(data);

            using (var client = new HttpClient())
            {
                Exception exception = null;
                try
                {
                    var baseHost = UrlHelper.GetHostFromUrl(url);
                    // Port 8889 is passed as the fallback for a URL that gives none.
                    var portCloud = UrlHelper.GetPortFromUrl(url, 8889);
                    var cloudUrl = ServerAddressBuilder.GetCloudUrl(baseHost, portCloud);
                    var httpContent = new StringContent(json, Encoding.UTF8, "application/json");
                    // Only a thrown exception counts as failure; the response status is not
                    // inspected.
                    await client.PostAsync($"{cloudUrl}/api/SaveMonitoringServers", httpContent)
                        .ConfigureAwait(false);
                    return;
                }
                catch (Exception e)
                {
                    exception = e;
                }

                if (exception != null)
                {
                    Log.Error(exception, $"Не удалось отправить данные на облако мониторинга, возможно, неправильно указан адрес: {url}");
                    if (ShouldStopRetrying(url))
                    {
                        return;
                    }
                    await Task.Delay(2000);
                }
            }
        }
    }

    private bool ShouldStopRetrying(string url)
    {
        // Example: a loop started for "a" stops on its next failure once a later push has set the
        // URL to "b", or has disabled monitoring.
        bool isOtherUrl = !url.Equals(_monitoringUrl);
        return !_monitoringIsEnabled | isOtherUrl;
    }
}
