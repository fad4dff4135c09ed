/*
 * Finds which servers listed for monitoring in a CommonConfig are no longer reported by the
 * monitoring service. GetDeletedServersFromMonitoring hashes the configured password with Sha1,
 * GetRequestAddress builds the GetAllInfo query address, and GetMonitoringServers fetches and
 * parses the server list over HTTP. The configured IDs missing from that set are returned.
 */
using Gardalor.Config;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer;
using System;
using Gardalor.Monitoring;
using System.Net.Http;
using Gardalor.Util;

public static class ConfigHelper
{

    /// <summary>
    /// Returns null, not an empty list, when the server list could not be fetched, so callers can
    /// tell a failed request from "nothing deleted". Example: configured {A, B, C} and reported {A,
    /// C} give [B].
    /// </summary>
    public static List<Guid> GetDeletedServersFromMonitoring(this CommonConfig config)
    {
        var deletedServers = new List<Guid>();

        var newPasswordHash = ConfigHelper.Sha1(config.MonitoringInfo.MonitoringPass);

        HashSet<Guid> monitoringServers = GetMonitoringServers(
            config.MonitoringInfo.MonitoringUrl,
            config.MonitoringInfo.MonitoringUserName,
            newPasswordHash);

        if (monitoringServers == null)
        {
            return null;
        }

        foreach (var configServerId in config.MonitoringInfo.ServerForMonitoring)
        {
            if (!monitoringServers.Contains(configServerId))
            {
                deletedServers.Add(configServerId);
            }
        }

        return deletedServers;
    }

    /// <summary>
    /// Produces 40 lowercase hex characters, two per hash byte, and this hash is what the request
    /// sends as the password.
    /// </summary>
    private static string Sha1(string value)
    {
        string hashString;
        using (var sha = new System.Security.Cryptography.SHA1Managed())
        {
            byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(value);
            byte[] hash = sha.ComputeHash(textBytes);
            hashString = string.Join("", hash.Select(b => b.ToString("x2")).ToArray());
        }
        return hashString;
    }

    private static HashSet<Guid> GetMonitoringServers(string path, string user, string pass)
    {
        try
        {
			using (var client = new HttpClient())
            {
                var fullUrl = GetRequestAddress(path, user, pass);
                using (var task = client.GetAsync(fullUrl))
                {
                    // Blocks on both the request and the body read. Any failure, including a
                    // response body that does not deserialize, lands in the catch below and yields
                    // null.
                    var monitoringStructure = Newtonsoft.Json.JsonConvert.DeserializeObject<MonitoringStructureInfo>(task.Result.Content.ReadAsStringAsync().Result);

                    var servers = new HashSet<Guid>();
                    foreach(var server in monitoringStructure.Servers)
                    {
                        servers.Add(server.ServerId);
                    }
                    return servers;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Default.LogException(ex, "Ошибка при получении списка серверов мониторинга");
            return null;
        }
    }

    private static string GetRequestAddress(string url, string user, string pass)
    {
        int port = UrlHelper.GetPortFromUrl(url, 8889);
        var host = UrlHelper.GetHostFromUrl(url);
        if (!host.Contains("http://"))
        {
            host = "http://" + host;
        }

        var fullPath = $"{host}:{port}/api/GetAllInfo?login={user}&pass={pass}";

        return fullPath;
    }
}
