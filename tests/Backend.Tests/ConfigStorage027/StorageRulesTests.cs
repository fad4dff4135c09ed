extern alias cs027;

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.ConfigStorage027
{
    /// <summary>The rules under the storage's jobs: saving by revision, the users' own configurations, the mappers' checks.</summary>
    [Collection("ConfigStorage027")]
    public class StorageRulesTests
    {
        private readonly ConfigStorageServer _server;

        public StorageRulesTests(ConfigStorageServer server)
        {
            _server = server;
        }

        [Fact]
        public void SavingAConfigurationReadBeforeAnotherSaveIsRefusedAndASaveIsBackedUpForTheGateway()
        {
            var storage = _server.Services.Resolve<cs027::IConfigWriter>();
            var first = ConfigStorageServer.StoredConfig();
            var second = ConfigStorageServer.StoredConfig();

            first.Name = "Renamed";
            storage.SaveConfig(first);
            var backup = new CycledFileKeeper<CommonConfig>(cs027::ConfigStorageService.BackupConfigPath, Logger.CreateLogger("test"));
            Assert.True(backup.TryGetData(out var backedUp));
            Assert.Equal("Renamed", backedUp.Name);
            Assert.NotEqual(second.RevId, ConfigStorageServer.StoredConfig().RevId);

            Assert.Throws<ConfigStorageConfigurationSaveException>(() => storage.SaveConfig(second));
            Assert.Equal("Renamed", ConfigStorageServer.StoredConfig().Name);
        }

        [Fact]
        public void AUserReceivesTheConfigurationCutToItselfAndTheStorageKeepsItZipped()
        {
            var sessions = _server.Services.Resolve<cs027::IConfigSession>();
            var config = sessions.TryGetConfigForUser(AuthInfo.CreateFromStrings("operator", MD5Helper.MD5HashWithCheckEmpty("secret")), string.Empty, true);

            Assert.Equal(new[] { "operator" }, config.Users.Select(u => u.Name));
            Assert.Equal(new[] { ConfigStorageServer.OperatorGroupId }, config.UserGroups.Select(g => g.Id));
            Assert.Equal(string.Empty, config.SuperPass);

            var changed = ConfigStorageServer.StoredConfig();
            changed.Name = "After save";
            _server.Services.Resolve<cs027::IConfigWriter>().SaveConfig(changed);
            Assert.Equal("After save", sessions.TryGetConfigForUser(AuthInfo.CreateFromStrings("operator", MD5Helper.MD5HashWithCheckEmpty("secret")), string.Empty, true).Name);

            var zipped = cs027::ConfigZipper.GetZippedConfig(ConfigStorageServer.StoredConfig());
            Assert.Equal(ConfigStorageServer.StoredConfig().RevId, cs027::ConfigZipper.GetUnzippedConfig(zipped).RevId);
            Assert.Throws<Gardalor.ClientServer.ServerNotAuthentificatedException>(() =>
                sessions.TryGetConfigForUser(AuthInfo.CreateFromStrings("operator", MD5Helper.MD5HashWithCheckEmpty("wrong")), string.Empty, true));
        }

        [Fact]
        public void TheChildOfAForbiddenTopPlanIsLeftAtTheTopOfTheUsersConfiguration()
        {
            var writer = _server.Services.Resolve<cs027::IConfigWriter>();
            var top = new Plan("Top");
            var floor = new Plan("Floor") { Parent = top.Id };
            top.Children.Add(floor.Id);
            var config = ConfigStorageServer.StoredConfig();
            config.Plans = new System.Collections.Generic.List<Plan> { top, floor };
            config.GetGroupById(ConfigStorageServer.OperatorGroupId).ForbiddenPlans.Add(top.Id);
            writer.SaveConfig(config);
            try
            {
                var cut = _server.Services.Resolve<cs027::IConfigSession>().TryGetConfigForUser(AuthInfo.CreateFromStrings("operator", MD5Helper.MD5HashWithCheckEmpty("secret")), string.Empty, true);
                Assert.Equal(Guid.Empty, Assert.Single(cut.Plans).Parent);
            }
            finally
            {
                config = ConfigStorageServer.StoredConfig();
                config.Plans.Clear();
                config.GetGroupById(ConfigStorageServer.OperatorGroupId).ForbiddenPlans.Remove(top.Id);
                writer.SaveConfig(config);
            }
        }

        [Fact]
        public void ASavedConfigurationIsReportedToTheMonitoringCloudThatItNames()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var cloud = new HttpListener())
            {
                cloud.Prefixes.Add("http://127.0.0.1:" + port + "/");
                cloud.Start();
                var received = cloud.GetContextAsync();

                var config = ConfigStorageServer.StoredConfig();
                config.MonitoringInfo.MonitoringIsEnabled = true;
                config.MonitoringInfo.MonitoringUrl = "127.0.0.1:" + port;
                config.MonitoringInfo.MonitoringUserName = "watcher";
                config.MonitoringInfo.MonitoringPass = "abc";
                config.MonitoringInfo.ServerForMonitoring.Add(ConfigStorageServer.ServerId);
                _server.Services.Resolve<cs027::IConfigWriter>().SaveConfig(config);

                Assert.True(received.Wait(10000), "the cloud got nothing");
                var context = received.Result;
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                context.Response.Close();
                Assert.Equal("/api/SaveMonitoringServers", context.Request.Url.AbsolutePath);
                var json = JObject.Parse(body);
                Assert.Equal("watcher", (string)json["Login"]);
                Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", (string)json["Password"]);
                Assert.Equal(ConfigStorageServer.ServerId, (Guid)json["Data"]["Servers"][0]["ServerId"]);

                config = ConfigStorageServer.StoredConfig();
                config.MonitoringInfo.MonitoringIsEnabled = false;
                config.MonitoringInfo.MonitoringUrl = null;
                _server.Services.Resolve<cs027::IConfigWriter>().SaveConfig(config);
            }
        }

        [Fact]
        public void TheWatchedServersThatTheMonitoringCloudNoLongerListsAreTheDeletedOnes()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var kept = Guid.NewGuid();
            var lost = Guid.NewGuid();
            var config = new CommonConfig();
            config.MonitoringInfo.MonitoringUrl = "127.0.0.1:" + port;
            config.MonitoringInfo.MonitoringUserName = "watcher";
            config.MonitoringInfo.MonitoringPass = "abc";
            config.MonitoringInfo.ServerForMonitoring.AddRange(new[] { kept, lost });
            using (var cloud = new HttpListener())
            {
                cloud.Prefixes.Add("http://127.0.0.1:" + port + "/");
                cloud.Start();
                var asked = cloud.GetContextAsync().ContinueWith(received =>
                {
                    var answer = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(new Gardalor.Monitoring.MonitoringStructureInfo(Guid.NewGuid(),
                        new System.Collections.Generic.List<Gardalor.Monitoring.MonitoringServerInfo> { new Gardalor.Monitoring.MonitoringServerInfo { ServerId = kept } })));
                    received.Result.Response.OutputStream.Write(answer, 0, answer.Length);
                    received.Result.Response.Close();
                    return received.Result.Request.Url.PathAndQuery;
                });

                Assert.Equal(new[] { lost }, cs027::ConfigHelper.GetDeletedServersFromMonitoring(config));
                Assert.Equal("/api/GetAllInfo?login=watcher&pass=a9993e364706816aba3e25717850c26c9cd0d89d", asked.Result);
            }
        }

        private Guid NewChannel()
        {
            var created = _server.Send("POST", "/configure/channels", "admin", new[]
            {
                new { Name = "Rules", ServerBindingsSettings = new { OwnerServerId = ConfigStorageServer.ServerId }, ConnectionSettings = new { ModelId = ConfigStorageServer.CameraModelId } }
            });
            return (Guid)created.Json["CreatedObjectsIds"][0];
        }

        [Fact]
        public void ArchiveDepthBoundsAreChecked()
        {
            var id = NewChannel();
            var inverted = _server.Send("PUT", "/configure/channels", "admin", new[]
            {
                new { Id = id, ConnectionSettings = new { ModelId = ConfigStorageServer.CameraModelId }, ArchiveSettings = new { ArchivingMinDeepnessInDays = 30.0, ArchivingMaxDeepnessInDays = 10.0 } }
            });
            Assert.Equal(400, inverted.Status);
            Assert.Contains("value of ArchivingMaxDeepnessInDays is smaller than value of ArchivingMinDeepnessInDays", inverted.Body);

            var unlimited = _server.Send("PUT", "/configure/channels", "admin", new[]
            {
                new { Id = id, ConnectionSettings = new { ModelId = ConfigStorageServer.CameraModelId }, ArchiveSettings = new { ArchivingMinDeepnessInDays = 30.0, ArchivingMaxDeepnessInDays = 0.0 } }
            });
            Assert.Equal(200, unlimited.Status);
            Assert.Equal(30.0, ConfigStorageServer.StoredConfig().ChannelsConfig.GetChannel(id).ArchiveMinDeepnessInDays);
        }

        [Fact]
        public void AScenariosRecordingStopHasTheInitiatorOfItsStart()
        {
            Gardalor.Action_.IAction Action(cs027::ConfigStorage.Rest.Objects.Channels.Scenarios.RestScenarioActionType type) =>
                new cs027::RestScenarioMapper().CreateScenarioAction(Guid.NewGuid(),
                    new cs027::ConfigStorage.Rest.Objects.Channels.Scenarios.RestScenarioAction { ActionType = type, ActionBodyJson = "{}" }).Action;
            Assert.Equal(((Gardalor.Action_.EnableRecAction)Action(cs027::ConfigStorage.Rest.Objects.Channels.Scenarios.RestScenarioActionType.ArchiveRecordingOn)).Initiator,
                ((Gardalor.Action_.DisableRecAction)Action(cs027::ConfigStorage.Rest.Objects.Channels.Scenarios.RestScenarioActionType.ArchiveRecordingOff)).Initiator);
        }

        [Fact]
        public void MotionZonesAreKeptAsFractionsOfTheFrame()
        {
            var id = NewChannel();
            object Zone(double width) => new[]
            {
                new
                {
                    Id = id, ConnectionSettings = new { ModelId = ConfigStorageServer.CameraModelId },
                    AnalyzeSettings = new { MotionDetectorEnabled = true, MotionDetectorSettings = new { Zones = new[] { new { Name = "Door", MinObjWidth = width, MinObjHeight = 0.1 } } } }
                }
            };
            var tooWide = _server.Send("PUT", "/configure/channels", "admin", Zone(1.5));
            Assert.Equal(400, tooWide.Status);
            Assert.Contains("minObjWidth should be from 0 to 1", tooWide.Body);

            Assert.Equal(200, _server.Send("PUT", "/configure/channels", "admin", Zone(0.25)).Status);
            var zone = ConfigStorageServer.StoredConfig().ChannelsConfig.GetChannel(id).Zones.Single();
            Assert.Equal("Door", zone.Name);
            Assert.Equal(0.25f, zone.MinObjWidth);
        }
    }
}
