// Makes what the README's start of the mobile gateway needs (run with the mono C# shell from the gateway's build
// output: csharp -r:./013_Gardalor.dll ../../../example/gateway-start.csx):
// - the backup config that the gateway reads (CommonPaths.ConfigStorageDir/ConfigStorageBackup/BackupConfig.CmnConf):
//   one main server 11111111-... on 127.0.0.1:8080, one channel 22222222-..., the user operator / secret of a group
//   that may use the gateway;
// - on its last line, the -settings value: GatewaySettings on port 8081, serialized and in base64.
using Gardalor; using Gardalor.Config; using Gardalor.Util;
var serverId = new System.Guid("11111111-1111-1111-1111-111111111111");
var config = new CommonConfig { Name = "example", SuperUser = "admin", SuperPass = MD5Helper.MD5HashWithCheckEmpty("admin") };
config.Servers.Add(new SecServer { Id = serverId, Name = "main", Ip = "127.0.0.1", Port = 8080 });
var group = new UserGroup { Id = System.Guid.NewGuid(), Name = "mobile", CanGetTranscodedVideoFromMobileServer = true, CanReceiveMainStream = true };
config.UserGroups.Add(group);
config.Users.Add(new User { Id = System.Guid.NewGuid(), Name = "operator", Password = MD5Helper.MD5HashWithCheckEmpty("secret"), Group = group });
var channel = new SecChannel { Id = new System.Guid("22222222-2222-2222-2222-222222222222"), Name = "Camera 1", ServerId = serverId };
channel.MainStreamSettings.StreamFormat = VideoStreamFormats.H264;
config.ChannelsConfig.SecChannels.Add(channel);
var file = System.IO.Path.Combine(CommonPaths.ConfigStorageDir, "ConfigStorageBackup", "BackupConfig.CmnConf");
System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
System.IO.File.WriteAllBytes(file, SerializationHelper.Serialize(config));
System.Console.WriteLine(System.Convert.ToBase64String(SerializationHelper.Serialize(new GatewaySettings { Port = 8081 })));
