using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.MainServer041
{
    /// <summary>The requests of the server settings editor and the /ptz route, answered by the server's own processors.</summary>
    public class ServerRequestsTests
    {
        private static readonly AuthInfo SuperUser = new AuthInfo("admin", MD5Helper.MD5HashWithCheckEmpty("admin"));

        private static T Answer<T>(ServerRequest request)
        {
            using (var client = new ServerRequestClient(request) { TimeoutMs = 20000 })
                return client.ReadAnswers().OfType<T>().First();
        }

        [Fact]
        public void The_server_stopped_at_its_licence_check_answers_its_settings_and_its_replication_state()
        {
            using (var folder = new ServerFolder())
            using (var server = new RunningServer(folder))
            {
                var url = ServicesProvider.GetServerConfigUpdateServiceUrl("127.0.0.1", folder.Port);
                Assert.Equal(folder.Port, Answer<ServerSettings>(new ServerSettingsRequest(url, SuperUser)).ServerPort);
                Assert.Equal(folder.ServerId, Answer<ReplicationInfo>(new ReplicationInfoRequest(url, null, SuperUser)).ServerId);
            }
        }

        [Fact]
        public void The_super_user_s_ptz_command_reaches_the_channel()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                channel.IsPTZ = true;
                using (var server = new LicensedServer(folder))
                {
                    var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + folder.Port + "/ptz/?channelid=" + channel.Id + "&command=stop");
                    request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:admin"));
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream()))
                        Assert.Equal("OK", reader.ReadToEnd());
                }
            }
        }
    }
}
