using System;
using System.IO;
using System.Net;
using System.Text;
using Gardalor;
using Gardalor.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.MainServer041
{
    /// <summary>The routes that the started server serves on its port: 009's (status, data, api) and 027's /configure.</summary>
    public class ServerRoutesTests
    {
        /// <summary>A user of an administrators' group (password: the login), who may configure.</summary>
        private const string Admin = "chief";

        private static void AddAdmin(ServerFolder folder)
        {
            var admins = new UserGroup { Id = Guid.NewGuid(), Name = "admins", CanConfigure = true, FullConfigAccess = true };
            folder.Config.UserGroups.Add(admins);
            folder.Config.Users.Add(new User { Id = Guid.NewGuid(), Name = Admin, Password = MD5Helper.MD5HashWithCheckEmpty(Admin), Group = admins });
        }

        [Fact]
        public void The_server_started_as_the_readme_starts_it_serves_up_to_its_licence_check()
        {
            using (var folder = new ServerFolder())
            {
                folder.AddChannel(string.Empty);
                using (var server = new RunningServer(folder))
                {
                    Assert.Contains("CurrentState Error", RunningServer.ReadText(server.Request("GET", "/status")));
                    var refused = server.Request("GET", "/configure/channels", user: "admin", password: "admin");
                    Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
                    Assert.Contains("REST API is not available", RunningServer.ReadText(refused));
                }
            }
        }

        [Fact]
        public void The_server_s_config_storage_creates_reads_changes_and_deletes_a_channel_and_a_user()
        {
            using (var folder = new ServerFolder())
            {
                folder.AddChannel(string.Empty);
                AddAdmin(folder);
                using (var server = new LicensedServer(folder))
                {
                    var created = Send(server, "POST", "/configure/channels", Admin, new[]
                    {
                        new { Name = "Gate", ServerBindingsSettings = new { OwnerServerId = folder.ServerId }, ConnectionSettings = new { ModelId = ServerFolder.CameraType, Hostname = "cover" } }
                    });
                    Assert.True(created.Item1 == 200, created.Item2);
                    var channelId = (Guid)JObject.Parse(created.Item2)["CreatedObjectsIds"][0];
                    Assert.Equal("Gate", (string)Json(Send(server, "GET", "/configure/channels/" + channelId, Admin))["Name"]);
                    Assert.Equal(200, Send(server, "PUT", "/configure/channels", Admin, new[] { new { Id = channelId, Name = "Gate 2", ConnectionSettings = new { ModelId = ServerFolder.CameraType } } }).Item1);
                    Assert.Equal("Gate 2", (string)Json(Send(server, "GET", "/configure/channels/" + channelId, Admin))["Name"]);
                    Assert.Equal(200, Send(server, "DELETE", "/configure/channels/" + channelId, Admin).Item1);
                    Assert.Equal(404, Send(server, "GET", "/configure/channels/" + channelId, Admin).Item1);

                    var group = folder.Config.UserGroups[0].Id;
                    var user = Send(server, "POST", "/configure/users", Admin, new[] { new { Login = "guard", NewPassword = "pw", GroupId = group } });
                    Assert.Equal(200, user.Item1);
                    var userId = (Guid)JObject.Parse(user.Item2)["CreatedObjectsIds"][0];
                    Assert.Equal(200, Send(server, "PUT", "/configure/users", Admin, new[] { new { Id = userId, Comment = "night shift" } }).Item1);
                    Assert.Equal("night shift", (string)Json(Send(server, "GET", "/configure/users/" + userId, Admin))["Comment"]);
                    Assert.Equal(200, Send(server, "DELETE", "/configure/users/" + userId, Admin).Item1);
                    Assert.Equal(404, Send(server, "GET", "/configure/users/" + userId, Admin).Item1);

                    Assert.Equal(404, Send(server, "GET", "/configure/channels/not-a-guid", Admin).Item1);
                    Assert.Equal(403, Send(server, "GET", "/configure/channels", ServerFolder.UserName).Item1);
                }
            }
        }

        [Fact]
        public void The_server_answers_status_a_data_session_and_the_api()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                AddAdmin(folder);
                using (var server = new LicensedServer(folder))
                {
                    var status = Send(server, "GET", "/status", null);
                    Assert.Equal(200, status.Item1);
                    Assert.Contains("server test", status.Item2);
                    Assert.Contains("Started", status.Item2);

                    var channels = Send(server, "GET", "/api/channels", Admin);
                    Assert.True(channels.Item1 == 200, channels.Item2);
                    Assert.Contains(channel.Id.ToString(), channels.Item2);

                    // A data session opens and is kept alive; the frames of its channels come through the mobile gateway
                    // that the server starts beside itself (053), which this test does not start.
                    var session = Guid.NewGuid();
                    var stream = Request(server, "GET", "/data/?session=" + session, ServerFolder.UserName);
                    using (var response = (HttpWebResponse)stream.GetResponse())
                    using (var body = response.GetResponseStream())
                    {
                        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                        Assert.True(body.Read(new byte[16], 0, 16) > 0);
                        Assert.Equal(400, Send(server, "GET", "/data/?session=" + session, ServerFolder.UserName).Item1);
                        stream.Abort();
                    }
                }
            }
        }

        private static HttpWebRequest Request(LicensedServer server, string method, string path, string user)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + server.Folder.Port + path);
            request.Method = method;
            request.Proxy = null;
            request.Timeout = 20000;
            if (user != null)
            {
                var password = user == ServerFolder.UserName ? ServerFolder.Password : user;
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            }
            return request;
        }

        /// <summary>Sends a request (a body object as JSON) as the user (chief / chief or operator / secret): status and text.</summary>
        private static Tuple<int, string> Send(LicensedServer server, string method, string path, string user, object body = null)
        {
            var request = Request(server, method, path, user);
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body as string ?? JsonConvert.SerializeObject(body));
                request.ContentType = "application/json";
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return Tuple.Create((int)response.StatusCode, reader.ReadToEnd());
        }

        private static JObject Json(Tuple<int, string> answer)
        {
            Assert.Equal(200, answer.Item1);
            return JObject.Parse(answer.Item2);
        }
    }
}
