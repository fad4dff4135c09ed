using System;
using Gardalor;
using Gardalor.Config;

namespace Backend.Tests.Gateway053
{
    /// <summary>A system of one main server (not running, on a free port) with one channel and a user who may use the gateway.</summary>
    public class GatewayConfig
    {
        public const string UserName = "operator";
        public const string Password = "secret";

        public readonly Guid ServerId = Guid.NewGuid();
        public readonly Guid ChannelId = Guid.NewGuid();
        public readonly CommonConfig Config = new CommonConfig { Name = "gateway test", SuperUser = "admin", SuperPass = MD5Helper.MD5HashWithCheckEmpty("admin") };

        public GatewayConfig()
        {
            Config.Servers.Add(new SecServer { Id = ServerId, Name = "main", Ip = "127.0.0.1", Port = RunningGateway.FreePort() });
            var group = new UserGroup { Id = Guid.NewGuid(), Name = "mobile", CanGetTranscodedVideoFromMobileServer = true, CanReceiveMainStream = true };
            Config.UserGroups.Add(group);
            Config.Users.Add(new User { Id = Guid.NewGuid(), Name = UserName, Password = MD5Helper.MD5HashWithCheckEmpty(Password), Group = group });
            AddChannel(ChannelId, "Camera 1");
        }

        public void AddChannel(Guid channelId, string name)
        {
            Config.ChannelsConfig.SecChannels.Add(new SecChannel { Id = channelId, Name = name, ServerId = ServerId });
        }

        public static string Credentials => "login=" + UserName + "&password=" + Password;
    }
}
