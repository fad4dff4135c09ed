using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using SolveTro;
using Xunit;

namespace Backend.Tests.BrowserClient036
{
    public class FrameReceiverTests
    {
        [Fact]
        public void ReceiverHandsOnEachPartOfTheDataStreamByKind()
        {
            var video = Guid.NewGuid();
            var info = Guid.NewGuid();
            var shot = new DateTime(2024, 3, 5, 10, 11, 12, 345, DateTimeKind.Utc);
            var jpeg = StreamParts.Jpeg(3000, 1);
            var sound = new byte[160];
            var xml = Encoding.UTF8.GetBytes("<Info><Motion>true</Motion></Info>");
            var body = new StreamParts()
                .Part("image/jpeg", jpeg, video, shot)
                .Part("audio/G711U", sound, video, shot.AddMilliseconds(20))
                .Part("text/xml", xml, info)
                .Part("text/html", Encoding.UTF8.GetBytes("End of archive"), video)
                .ToArray();
            var hold = new ManualResetEvent(false);
            using (var server = new LoopbackServer((r, s) =>
            {
                LoopbackServer.WriteText(s, "HTTP/1.1 200 OK\r\nContent-Type: multipart/x-mixed-replace; boundary=--myboundary\r\nConnection: close\r\n\r\n");
                s.Write(body, 0, body.Length);
                s.Flush();
                hold.WaitOne(15000);
            }))
            {
                var frames = new BlockingCollection<RawHttpDataWorkerResult>();
                var infos = new BlockingCollection<RawChannelInfoEventArgs>();
                var receiver = new FrameReceiver { Source = new Uri("http://127.0.0.1:" + server.Port + "/data?login=op&password=5f4d") };
                receiver.FrameReady += (o, a) => frames.Add(a.Data);
                receiver.InfoReady += (o, a) => infos.Add(a);
                receiver.Start();

                var request = server.NextRequest();
                Assert.Equal("/data?login=op&password=5f4d&session=" + receiver.SessionId, request.PathAndQuery);

                RawHttpDataWorkerResult frame;
                Assert.True(frames.TryTake(out frame, 10000));
                Assert.Equal(jpeg, frame.Data);
                Assert.Equal(video, frame.QueryId);
                Assert.Equal("image/jpeg", frame.ContentType);
                Assert.Equal(shot, frame.Time);
                Assert.False(frame.IsSound);
                Assert.True(frame.IsIndependantFrame());

                Assert.True(frames.TryTake(out frame, 10000));
                Assert.True(frame.IsSound);
                Assert.Equal(160, frame.Data.Length);
                Assert.Equal(shot.AddMilliseconds(20), frame.Time);

                RawChannelInfoEventArgs infoArgs;
                Assert.True(infos.TryTake(out infoArgs, 10000));
                Assert.Equal(info, infoArgs.QueryId);
                Assert.Equal("<Info><Motion>true</Motion></Info>", infoArgs.XmlInfo);

                Assert.True(frames.TryTake(out frame, 10000));
                Assert.True(frame.EndOfArchive);
                Assert.Equal(video, frame.QueryId);
                hold.Set();
            }
        }
    }
}
