using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Gardalor;
using Gardalor.Config;
using Gardalor.Util;

namespace Backend.Tests.MainServer041
{
    /// <summary>
    /// A copy of the main server's build output (041_ZenraRio, with its Plugins folder) in a temporary folder, with the
    /// configuration that the README's example writes in its Config folder: this server on a free port, the super user
    /// admin / admin, the user operator / secret, and channels on the stand-in camera (whose address is its input).
    /// </summary>
    public sealed class ServerFolder : IDisposable
    {
        public const string UserName = "operator";
        public const string Password = "secret";
        public static readonly Guid CameraType = new Guid("5a6d7e10-3c2b-4f8e-9d01-7a2b3c4d5e6f");

        public readonly Guid ServerId = Guid.NewGuid();
        public readonly CommonConfig Config;

        public ServerFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "server041-" + Guid.NewGuid().ToString("N"));
            CopyDirectory(BuildFolder, Path);
            Port = FreePort();
            GatewayPort = FreePort();
            Config = new CommonConfig { Id = Guid.NewGuid(), RevId = Guid.NewGuid(), Name = "server test", SuperUser = "admin", SuperPass = MD5Helper.MD5HashWithCheckEmpty("admin") };
            Config.Servers.Add(new SecServer { Id = ServerId, Name = "main", Ip = "127.0.0.1", Port = Port });
            var group = new UserGroup { Id = Guid.NewGuid(), Name = "operators", CanGetTranscodedVideoFromMobileServer = true, CanReceiveMainStream = true };
            Config.UserGroups.Add(group);
            Config.Users.Add(new User { Id = Guid.NewGuid(), Name = UserName, Password = MD5Helper.MD5HashWithCheckEmpty(Password), Group = group });
        }

        public string Path { get; private set; }

        /// <summary>The server's settings that WriteConfig writes, with the server's port and the gateway's.</summary>
        public ServerSettings Settings { get; } = new ServerSettings();

        public int Port { get; private set; }

        /// <summary>The port of the mobile gateway beside the server (its settings name it; the server's /data relays from it).</summary>
        public int GatewayPort { get; private set; }

        /// <summary>Adds a channel of this server on the stand-in camera, with the analysts attached to it.</summary>
        public SecChannel AddChannel(string input, params Guid[] analysts)
        {
            var channel = new SecChannel { Id = Guid.NewGuid(), Name = "Camera " + (Config.ChannelsConfig.SecChannels.Count + 1), ServerId = ServerId, DevTypeId = CameraType, Ip = input };
            channel.MainStreamSettings.StreamFormat = VideoStreamFormats.MJPEG;
            channel.AttachedAnalysts.AddRange(analysts);
            Config.ChannelsConfig.SecChannels.Add(channel);
            Config.ChannelsConfig.RootSecObject.channels.Add(channel);
            return channel;
        }

        /// <summary>Copies a plug-in assembly (from the tests' output) into the server's Plugins folder.</summary>
        public void AddPlugin(string assemblyFile)
        {
            File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyFile), System.IO.Path.Combine(Path, "Plugins", assemblyFile), true);
        }

        /// <summary>Writes the server's id, settings and configuration into its Config folder.</summary>
        public void WriteConfig()
        {
            var folder = System.IO.Path.Combine(Path, "Config");
            Directory.CreateDirectory(folder);
            Config.NotifyChannelsConfigChanged();   // the channels' bindings to their server, as the configurator gives them
            File.WriteAllBytes(System.IO.Path.Combine(folder, "CommonConfig.cfg"), SerializationHelper.Serialize(Config));
            File.WriteAllBytes(System.IO.Path.Combine(folder, "ServerId.cfg"), SerializationHelper.Serialize(ServerId.ToString()));
            Settings.ServerPort = Port;
            Settings.GatewaySettings = new GatewaySettings { Port = GatewayPort };
            File.WriteAllBytes(System.IO.Path.Combine(folder, "ServerSettings.cfg"), SerializationHelper.Serialize(Settings));
        }

        public string ReadLog()
        {
            var logs = System.IO.Path.Combine(Path, "Logs");
            if (!Directory.Exists(logs))
                return string.Empty;
            return string.Join(Environment.NewLine, Directory.GetFiles(logs, "*.log").Select(f =>
            {
                using (var stream = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }));
        }

        /// <summary>The server's build output beside the tests' (same configuration).</summary>
        public static string BuildFolder
        {
            get
            {
                var testDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar));
                var configuration = testDir.Parent.Name;
                var root = testDir;
                while (!File.Exists(System.IO.Path.Combine(root.FullName, "Backend.slnx")))
                    root = root.Parent;
                return System.IO.Path.Combine(root.FullName, "041_ZenraRio", "bin", configuration, "net48");
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void CopyDirectory(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
                File.Copy(file, System.IO.Path.Combine(target, System.IO.Path.GetFileName(file)));
            foreach (var folder in Directory.GetDirectories(source).Where(d => System.IO.Path.GetFileName(d) != "Logs" && System.IO.Path.GetFileName(d) != "Config"))
                CopyDirectory(folder, System.IO.Path.Combine(target, System.IO.Path.GetFileName(folder)));
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
