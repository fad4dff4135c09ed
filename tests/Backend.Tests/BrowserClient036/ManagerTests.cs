using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using SolveTro;
using Xunit;

namespace Backend.Tests.BrowserClient036
{
    /// <summary>
    /// The manager as the viewer drives it: log in, start a camera, send the channel set, get its
    /// frames. Its timers (WindowsBase, which Mono has) are not run; UpdateCameras is called as
    /// the viewer does after a change.
    /// </summary>
    public class ManagerTests
    {
        private static readonly Guid Gate = new Guid("33333333-0000-0000-0000-000000000001");

        [Fact]
        public void StartedCameraIsSentToTheServerAndGetsItsFrames()
        {
            var config = "<Configuration>\r\n  <Channels>\r\n    <ChannelInfo Id=\"" + Gate + "\" Name=\"Gate\" IsDisabled=\"false\">" +
                         "<Streams><StreamInfo StreamType=\"Main\" StreamFormat=\"MJPEG\" /></Streams></ChannelInfo>\r\n  </Channels>\r\n" +
                         "  <RootSecurityObject Name=\"Site\"><ChildSecurityObjects /><ChildChannels /></RootSecurityObject>\r\n</Configuration>";
            var jpeg = StreamParts.Jpeg(2000, 3);
            var posted = new BlockingCollection<string>();
            var hold = new ManualResetEvent(false);
            using (var server = new LoopbackServer((r, s) =>
            {
                if (r.PathAndQuery.StartsWith("/configex"))
                    LoopbackServer.WriteResponse(s, "text/xml", config);
                else if (r.Method == "POST")
                {
                    posted.Add(r.Body);
                    LoopbackServer.WriteResponse(s, "text/html", "OK");
                }
                else
                {
                    // The data stream: frames for the video query of the first channel set posted.
                    LoopbackServer.WriteText(s, "HTTP/1.1 200 OK\r\nContent-Type: multipart/x-mixed-replace; boundary=--myboundary\r\n\r\n");
                    string body;
                    if (!posted.TryTake(out body, 10000))
                        return;
                    var video = XDocument.Parse(body).Descendants("DataQueryChannelParams").First(e => e.Attribute("isinfochannel") == null);
                    var part = new StreamParts().Part("image/jpeg", jpeg, Guid.Parse(video.Attribute("QueryId").Value), DateTime.UtcNow).ToArray();
                    s.Write(part, 0, part.Length);
                    s.Flush();
                    hold.WaitOne(15000);
                }
            }))
            {
                var manager = new CallevelGorizontManager();
                var loaded = new ManualResetEvent(false);
                manager.ConfigLoadedEvent += (o, a) => loaded.Set();
                manager.GetConfigAsync("127.0.0.1", server.Port.ToString(), "op", "5f4d");
                Assert.True(loaded.WaitOne(10000));
                server.NextRequest();

                var pictures = new BlockingCollection<FrameInfo>();
                manager.StartCamera(Gate, pictures.Add, xml => { }, null, 640, 480, false, 10);
                var stream = server.NextRequest();
                Assert.StartsWith("/data?login=op&password=5f4d&session=", stream.PathAndQuery);

                // Each change of the channel set is a POST of its own; all of them get through.
                for (var i = 0; i < 3; i++)
                {
                    manager.UpdateCameras();
                    var update = server.NextRequest();
                    Assert.Equal("POST", update.Method);
                    Assert.Equal("/data?login=op&password=5f4d&update=1&session=" + stream.PathAndQuery.Split('=').Last(), update.PathAndQuery);
                    if (i == 0)
                    {
                        var queries = XDocument.Parse(update.Body).Descendants("DataQueryChannelParams").ToList();
                        Assert.Equal(2, queries.Count);
                        Assert.All(queries, q => Assert.Equal(Gate.ToString(), q.Attribute("ChannelId").Value));
                        var video = queries.Single(q => q.Attribute("isinfochannel") == null);
                        Assert.Equal("640", video.Attribute("resolutionx").Value);
                        Assert.Equal("10", video.Attribute("fps").Value);
                        Assert.Equal("false", video.Attribute("rawh264").Value);
                        Assert.Equal("off", video.Attribute("sound").Value);
                    }
                }

                FrameInfo picture;
                Assert.True(pictures.TryTake(out picture, 10000));
                Assert.Equal(jpeg, picture.Frame);
                hold.Set();
            }
        }

        [Fact]
        public void LoginAndPasswordWithDelimitersReachTheServerWhole()
        {
            var config = "<Configuration>\r\n  <Channels>\r\n    <ChannelInfo Id=\"" + Gate + "\" Name=\"Gate\" IsDisabled=\"false\">" +
                         "<Streams><StreamInfo StreamType=\"Main\" StreamFormat=\"MJPEG\" /></Streams></ChannelInfo>\r\n  </Channels>\r\n</Configuration>";
            var hold = new ManualResetEvent(false);
            using (var server = new LoopbackServer((r, s) =>
            {
                if (r.PathAndQuery.StartsWith("/configex"))
                    LoopbackServer.WriteResponse(s, "text/xml", config);
                else if (r.Method == "POST")
                    LoopbackServer.WriteResponse(s, "text/html", "OK");
                else
                {
                    LoopbackServer.WriteText(s, "HTTP/1.1 200 OK\r\nContent-Type: multipart/x-mixed-replace; boundary=--myboundary\r\n\r\n");
                    hold.WaitOne(15000);
                }
            }))
            {
                var manager = new CallevelGorizontManager();
                var loaded = new ManualResetEvent(false);
                manager.ConfigLoadedEvent += (o, a) => loaded.Set();
                manager.GetConfigAsync("127.0.0.1", server.Port.ToString(), "op&1", "5f&4d+=");
                Assert.True(loaded.WaitOne(10000));
                server.NextRequest();

                manager.StartCamera(Gate, f => { }, xml => { }, null, 640, 480, false, 10);
                Assert.StartsWith("/data?login=op%261&password=5f%264d%2B%3D&session=", server.NextRequest().PathAndQuery);
                manager.UpdateCameras();
                Assert.StartsWith("/data?login=op%261&password=5f%264d%2B%3D&update=1&session=", server.NextRequest().PathAndQuery);
                hold.Set();
            }
        }
    }
}
