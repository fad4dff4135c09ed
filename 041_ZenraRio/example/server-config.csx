// Writes the configuration that the README's start of the main server runs with (run with the mono C# shell from the
// server's build output: csharp -r:./013_Gardalor.dll ../../../example/server-config.csx): in Config/ beside it, the
// server's id (33333333-...), its settings (port 8090) and the system's configuration: this server on
// 127.0.0.1:8090, the super user admin / admin, the user operator / secret, and three channels on the stand-in camera
// (stubs/StandInCamera): a moving square (44444444-...-1), a fire-coloured picture (...-2, with the smoke and fire
// analyst of 051), a covered lens (...-3, with the tampering analyst of 040).
using Gardalor; using Gardalor.Config; using Gardalor.Util;
var serverId = new System.Guid("33333333-3333-3333-3333-333333333333");
var config = new CommonConfig { Id = System.Guid.NewGuid(), RevId = System.Guid.NewGuid(), Name = "example", SuperUser = "admin", SuperPass = MD5Helper.MD5HashWithCheckEmpty("admin") };
config.Servers.Add(new SecServer { Id = serverId, Name = "main", Ip = "127.0.0.1", Port = 8090 });
var group = new UserGroup { Id = System.Guid.NewGuid(), Name = "operators", CanGetTranscodedVideoFromMobileServer = true, CanReceiveMainStream = true };
config.UserGroups.Add(group);
config.Users.Add(new User { Id = System.Guid.NewGuid(), Name = "operator", Password = MD5Helper.MD5HashWithCheckEmpty("secret"), Group = group });
var camera = new System.Guid("5a6d7e10-3c2b-4f8e-9d01-7a2b3c4d5e6f");
string[] inputs = { "", "color:FF6010", "cover" };
string[] analysts = { null, "F41B3543-2738-4D8B-9FCE-E2399A7E9220", "37ea4b56-949b-4ab7-b8a7-80eb116bf56d" };
for (int i = 0; i < 3; i++)
{
    var channel = new SecChannel { Id = new System.Guid("44444444-4444-4444-4444-44444444444" + (i + 1)), Name = "Camera " + (i + 1), ServerId = serverId, DevTypeId = camera, Ip = inputs[i] };
    channel.MainStreamSettings.StreamFormat = VideoStreamFormats.MJPEG;
    if (analysts[i] != null)
        channel.AttachedAnalysts.Add(new System.Guid(analysts[i]));
    config.ChannelsConfig.SecChannels.Add(channel);
    config.ChannelsConfig.RootSecObject.channels.Add(channel);
}
config.NotifyChannelsConfigChanged();
System.IO.Directory.CreateDirectory("Config");
System.IO.File.WriteAllBytes("Config/CommonConfig.cfg", SerializationHelper.Serialize(config));
System.IO.File.WriteAllBytes("Config/ServerId.cfg", SerializationHelper.Serialize(serverId.ToString()));
System.IO.File.WriteAllBytes("Config/ServerSettings.cfg", SerializationHelper.Serialize(new ServerSettings { ServerPort = 8090 }));
System.Console.WriteLine("Config written");
