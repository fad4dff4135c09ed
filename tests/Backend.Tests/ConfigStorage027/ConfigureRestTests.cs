using System;
using System.Linq;
using Gardalor.Config;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.ConfigStorage027
{
    [CollectionDefinition("ConfigStorage027")]
    public class ConfigStorageCollection : ICollectionFixture<ConfigStorageServer>
    {
    }

    /// <summary>The /configure REST API of the config storage, through the server's NetworkServer and dispatcher.</summary>
    [Collection("ConfigStorage027")]
    public class ConfigureRestTests
    {
        private readonly ConfigStorageServer _server;

        public ConfigureRestTests(ConfigStorageServer server)
        {
            _server = server;
        }

        private static object NewChannel(string name) => new[]
        {
            new
            {
                Name = name,
                ServerBindingsSettings = new { OwnerServerId = ConfigStorageServer.ServerId },
                ConnectionSettings = new { ModelId = ConfigStorageServer.CameraModelId, Hostname = "10.0.0.5", Login = "cam", Password = "pass" }
            }
        };

        [Fact]
        public void ChannelIsCreatedReadChangedAndDeletedInTheStoredConfiguration()
        {
            var created = _server.Send("POST", "/configure/channels", "admin", NewChannel("Gate"));
            Assert.Equal(200, created.Status);
            var id = (Guid)created.Json["CreatedObjectsIds"][0];
            var stored = ConfigStorageServer.StoredConfig();
            Assert.Equal("Gate", stored.ChannelsConfig.GetChannel(id).Name);
            Assert.Equal(ConfigStorageServer.ServerId, stored.ChannelsBindings[id].ServerId);

            var read = _server.Send("GET", "/configure/channels/" + id, "admin");
            Assert.Equal(200, read.Status);
            Assert.Equal("Gate", (string)read.Json["Name"]);
            Assert.Equal(ConfigStorageServer.CameraModelId, (Guid)read.Json["ConnectionSettings"]["ModelId"]);
            Assert.Equal("MJPEG", (string)read.Json["ConnectionSettings"]["MainVideoStreamFormat"]);

            var changed = _server.Send("PUT", "/configure/channels", "admin",
                new[] { new { Id = id, Name = "Gate 2", ConnectionSettings = new { ModelId = ConfigStorageServer.CameraModelId, Hostname = "10.0.0.6" } } });
            Assert.Equal(200, changed.Status);
            Assert.Equal("Gate 2", (string)_server.Send("GET", "/configure/channels/" + id, "admin").Json["Name"]);
            Assert.Equal("10.0.0.6", ConfigStorageServer.StoredConfig().ChannelsConfig.GetChannel(id).Ip);

            Assert.Equal(200, _server.Send("DELETE", "/configure/channels/" + id, "admin").Status);
            Assert.Equal(404, _server.Send("GET", "/configure/channels/" + id, "admin").Status);
            Assert.False(ConfigStorageServer.StoredConfig().ChannelsBindings.ContainsKey(id));
        }

        [Fact]
        public void UserIsCreatedReadChangedAndDeleted()
        {
            var created = _server.Send("POST", "/configure/users", "admin",
                new[] { new { Login = "guard", NewPassword = "pw", GroupId = ConfigStorageServer.OperatorGroupId, Comment = "night shift" } });
            Assert.Equal(200, created.Status);
            var id = (Guid)created.Json["CreatedObjectsIds"][0];
            var user = ConfigStorageServer.StoredConfig().GetUserById(id);
            Assert.Equal(Gardalor.MD5Helper.MD5HashWithCheckEmpty("pw"), user.Password);

            var read = _server.Send("GET", "/configure/users/" + id, "admin").Json;
            Assert.Equal("guard", (string)read["Login"]);
            Assert.Equal("night shift", (string)read["Comment"]);
            Assert.Equal(ConfigStorageServer.OperatorGroupId, (Guid)read["GroupId"]);

            Assert.Equal(200, _server.Send("PUT", "/configure/users", "admin", new[] { new { Id = id, GroupId = ConfigStorageServer.AdminGroupId, UserBlocked = true } }).Status);
            user = ConfigStorageServer.StoredConfig().GetUserById(id);
            Assert.True(user.IsBlocked);
            Assert.Equal(ConfigStorageServer.AdminGroupId, user.Group.Id);

            Assert.Equal(200, _server.Send("DELETE", "/configure/users/" + id, "admin").Status);
            Assert.Null(ConfigStorageServer.StoredConfig().GetUserById(id));
        }

        [Fact]
        public void AnObjectIsNotMovedUnderItsOwnChild()
        {
            var site = (Guid)_server.Send("POST", "/configure/secobjects", "admin", new[] { new { Name = "Site" } }).Json["CreatedObjectsIds"][0];
            var floor = (Guid)_server.Send("POST", "/configure/secobjects", "admin", new[] { new { Name = "Floor", ParentId = site } }).Json["CreatedObjectsIds"][0];

            Assert.Equal(400, _server.Send("PUT", "/configure/secobjects", "admin", new[] { new { Id = site, ParentId = floor } }).Status);
            var stored = ConfigStorageServer.StoredConfig().ChannelsConfig;
            Assert.Equal(stored.RootSecObject.Id, stored.GetParentSecObject(site).Id);
            Assert.Equal(200, _server.Send("DELETE", "/configure/secobjects/" + site, "admin").Status);
        }

        [Fact]
        public void MalformedOrUnknownIdsAndUnknownResourcesAreNotFound()
        {
            Assert.Equal(404, _server.Send("GET", "/configure/channels/not-a-guid", "admin").Status);
            Assert.Equal(404, _server.Send("GET", "/configure/users/" + Guid.NewGuid(), "admin").Status);
            Assert.Equal(404, _server.Send("DELETE", "/configure/channels/" + Guid.NewGuid(), "admin").Status);
            Assert.Equal(404, _server.Send("GET", "/configure/cameras", "admin").Status);
            Assert.Equal(404, _server.Send("POST", "/configure/users/" + Guid.NewGuid(), "admin", "[]").Status);
        }

        [Fact]
        public void OnlyAdminsMayConfigure()
        {
            var refused = _server.Send("GET", "/configure/channels", "operator");
            Assert.Equal(403, refused.Status);
            Assert.Contains("forbidden for user operator", (string)refused.Json["ErrorMessage"]);
            Assert.Equal(401, _server.Send("GET", "/configure/channels", null).Status);
            Assert.Equal(200, _server.Send("GET", "/configure/groups", "admin").Status);
        }

        [Fact]
        public void RestApiNeedsTheServersLicence()
        {
            ConfigStorageServer.SetLicence(null);
            try
            {
                var refused = _server.Send("GET", "/configure/channels", "admin");
                Assert.Equal(400, refused.Status);
                Assert.Contains("REST API is not available", refused.Body);
            }
            finally
            {
                ConfigStorageServer.SetLicence(new LicParams());
            }
        }

        [Fact]
        public void ConfigurationThatFailsTheIntegrityCheckIsNotStored()
        {
            var before = ConfigStorageServer.StoredConfig().RevId;
            var refused = _server.Send("POST", "/configure/users", "admin",
                new[] { new { Login = "ADMIN", NewPassword = "x", GroupId = ConfigStorageServer.OperatorGroupId } });
            Assert.Equal(400, refused.Status);
            Assert.Contains("The login admin is given to 2 users", refused.Body, StringComparison.OrdinalIgnoreCase);
            Assert.Equal(before, ConfigStorageServer.StoredConfig().RevId);
        }

        [Fact]
        public void BodiesThatDoNotParseAreRefusedWithTheReason()
        {
            var noServer = _server.Send("POST", "/configure/channels", "admin",
                new[] { new { Name = "X", ServerBindingsSettings = new { OwnerServerId = Guid.NewGuid() }, ConnectionSettings = new { ModelId = ConfigStorageServer.CameraModelId } } });
            Assert.Equal(400, noServer.Status);
            Assert.Contains("OwnerServerId is not found", noServer.Body);

            var unknownModel = _server.Send("POST", "/configure/channels", "admin",
                new[] { new { Name = "X", ServerBindingsSettings = new { OwnerServerId = ConfigStorageServer.ServerId }, ConnectionSettings = new { ModelId = Guid.NewGuid() } } });
            Assert.Equal(400, unknownModel.Status);
            Assert.Contains("ModelId", unknownModel.Body);

            Assert.Equal(400, _server.Send("POST", "/configure/users", "admin", "[]").Status);
        }
    }
}
