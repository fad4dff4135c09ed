using System;
using System.Threading;
using SolveTro;
using Xunit;

namespace Backend.Tests.BrowserClient036
{
    public class ArchiveFragmentsTests
    {
        [Fact]
        public void FragmentsOfAChannelComeBackFromTheServer()
        {
            var channel = Guid.NewGuid();
            var fragment = Guid.NewGuid();
            var answer = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                         "<ArchiveFragmentsList xmlns=\"http://www.videovendor.example\"><Fragments>" +
                         "<ArchiveFragment><Id>" + fragment + "</Id><FromTime>2024-03-05T10:00:00</FromTime><ToTime>2024-03-05T10:30:00</ToTime></ArchiveFragment>" +
                         "</Fragments></ArchiveFragmentsList>";
            using (var server = new LoopbackServer((r, s) => LoopbackServer.WriteResponse(s, "text/xml", answer)))
            {
                GotArchiveFragmentsEventArgs got = null;
                var done = new ManualResetEvent(false);
                ArchiveFragmentsRequest.GetArchiveFragmentsAsync("http://127.0.0.1:" + server.Port, "op", "5f4d", channel,
                    new DateTime(2024, 3, 5, 9, 0, 0), new DateTime(2024, 3, 5, 12, 0, 0),
                    (o, a) => { got = a; done.Set(); });

                Assert.True(done.WaitOne(10000));
                var request = server.NextRequest();
                Assert.StartsWith("/archivefragments?login=op&password=5f4d&channelid=" + channel + "&fromtime=05.03.2024%209", request.PathAndQuery);
                var only = Assert.Single(got.Fragments.Fragments);
                Assert.Equal(fragment, only.Id);
                Assert.Equal(TimeSpan.FromMinutes(30), only.ToTime - only.FromTime);
            }
        }
    }
}
