using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Backend.Tests.FaceRecognition031;
using Backend.Tests.MainServer041;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Util;

namespace Backend.Tests.PlatePlugins
{
    /// <summary>
    /// What the plate and face tests do with the main server (MainServer041's harness): the plug-in assemblies with
    /// their dependencies copied into its Plugins folder, the client's plug-in commands sent to it, and a wait for its log.
    /// </summary>
    internal static class ServerPlugins
    {
        public static void AddPlugins(ServerFolder folder, params string[] files)
        {
            foreach (var file in files)
                folder.AddPlugin(file);
        }

        /// <summary>
        /// The client's tool set as far as the plug-ins' database windows use it: SendChannelsCommand sends the command to
        /// the server as ExecutePluginCommandRequest and returns its answers by channel.
        /// </summary>
        public static IPluginClientToolSet ClientToolSet(LicensedServer server) => Recorder<IPluginClientToolSet>.Create((name, args) =>
        {
            if (name != "SendChannelsCommand")
                return null;
            var auth = new AuthInfo(ServerFolder.UserName, MD5Helper.MD5HashWithCheckEmpty(ServerFolder.Password));
            var command = new PluginCommand(Guid.NewGuid(), (Guid)args[0], (List<Guid>)args[1], SerializationHelper.Serialize(args[2]));
            using (var client = new ServerRequestClient(new ExecutePluginCommandRequest(server.ServerUrl, auth, command)) { TimeoutMs = 90000 })
                return client.Exec();
        }).Object;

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
