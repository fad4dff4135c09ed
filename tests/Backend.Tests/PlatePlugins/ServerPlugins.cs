using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Backend.Tests.MainServer041;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Util;

namespace Backend.Tests.PlatePlugins
{
    /// <summary>
    /// What the plate and face tests do with the main server (MainServer041's harness): the plug-in assemblies with
    /// their dependencies copied into its Plugins folder, a plug-in command sent to a channel's analyst as a client
    /// sends it (ExecutePluginCommandRequest), and a wait for the server's log.
    /// </summary>
    internal static class ServerPlugins
    {
        public static void AddPlugins(ServerFolder folder, params string[] files)
        {
            foreach (var file in files)
                folder.AddPlugin(file);
        }

        /// <summary>The answer of the channel's analyst to the command, as the server hands it back to the client.</summary>
        public static object SendCommand(LicensedServer server, Guid analystId, Guid channelId, object command)
        {
            var auth = new AuthInfo(ServerFolder.UserName, MD5Helper.MD5HashWithCheckEmpty(ServerFolder.Password));
            var pluginCommand = new PluginCommand(Guid.NewGuid(), analystId, new List<Guid> { channelId }, SerializationHelper.Serialize(command));
            using (var client = new ServerRequestClient(new ExecutePluginCommandRequest(server.ServerUrl, auth, pluginCommand)) { TimeoutMs = 90000 })
                return ((Dictionary<Guid, object>)client.Exec())[channelId];
        }

        /// <summary>Waits until the server's log holds the text; the log as it is then.</summary>
        public static string WaitForLog(ServerFolder folder, string text, int seconds)
        {
            var watch = Stopwatch.StartNew();
            var log = folder.ReadLog();
            while (!log.Contains(text) && watch.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                Thread.Sleep(300);
                log = folder.ReadLog();
            }
            return log;
        }
    }
}
