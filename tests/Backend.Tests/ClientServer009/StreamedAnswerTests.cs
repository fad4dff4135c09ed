using System.IO;
using System.Linq;
using Gardalor.ClientServer;
using Xunit;

namespace Backend.Tests.ClientServer009
{
    public class StreamedAnswerTests
    {
        [Fact]
        public void LogsComeAsStatusesThenPacketsOfOneZip()
        {
            Logger.CreateLogger("Test009").LogInfo("a line for the zip");
            using (var server = new TestServer())
            {
                var answers = server.Send(new GetLogsRequest(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword), 0));

                var packets = answers.OfType<GetLogsRequest.Packet>().ToList();
                Assert.True(packets.Last().isLast);
                Assert.DoesNotContain(GetLogsRequest.Status.Error, answers.OfType<GetLogsRequest.Status>());
                using (var zipBytes = new MemoryStream())
                {
                    foreach (var packet in packets.Where(p => p.bytes != null))
                        zipBytes.Write(packet.bytes, 0, packet.bytes.Length);
                    zipBytes.Position = 0;
                    using (var zip = Ionic.Zip.ZipFile.Read(zipBytes))
                        Assert.Contains(zip.EntryFileNames, name => name.EndsWith("Test009.log"));
                }
            }
        }

        [Fact]
        public void LogsNeedTheRightToConfigure()
        {
            using (var server = new TestServer())
            {
                var answers = server.Send(new GetLogsRequest(server.Url, TestServer.Credentials("operator", "op"), 0));

                Assert.IsType<ServerAccessDeniedException>(Assert.Single(answers));
            }
        }
    }
}
