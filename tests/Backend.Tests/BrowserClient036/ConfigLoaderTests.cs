using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using SolveTro;
using Xunit;

namespace Backend.Tests.BrowserClient036
{
    public class ConfigLoaderTests
    {
        private static readonly Guid Gate = new Guid("11111111-0000-0000-0000-000000000001");
        private static readonly Guid Yard = new Guid("11111111-0000-0000-0000-000000000002");
        private static readonly Guid Off = new Guid("11111111-0000-0000-0000-000000000003");
        private static readonly Guid Floor = new Guid("22222222-0000-0000-0000-000000000001");

        private static readonly string Config = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Configuration>
  <Channels>
    <ChannelInfo Id=""" + Gate + @""" Name=""Gate"" DeviceInfo=""cam 1"" AttachedToServer=""srv"" AllowedArchive=""true"" IsArchivingEnabled=""true"" IsSoundOn=""true"" IsSoundArchivingEnabled=""false"" IsDisabled=""false"">
      <Streams>
        <StreamInfo StreamType=""Main"" StreamFormat=""MJPEG"" RotationMode=""None"" />
        <StreamInfo StreamType=""Alternative"" StreamFormat=""H264"" RotationMode=""By90ClockwiseDegree"" />
      </Streams>
    </ChannelInfo>
    <ChannelInfo Id=""" + Off + @""" Name=""Off"" IsDisabled=""true"" />
    <ChannelInfo Id=""" + Yard + @""" Name=""Yard"" AllowedArchive=""false"" IsDisabled=""false"">
      <Streams>
        <StreamInfo StreamType=""Main"" StreamFormat=""H264"" RotationMode=""By180Degree"" />
      </Streams>
    </ChannelInfo>
  </Channels>
  <RootSecurityObject Name=""Site"" Id=""" + Guid.Empty + @""">
    <ChildSecurityObjects>
      <SecObjectInfo Name=""Floor 1"" Id=""" + Floor + @""">
        <ChildSecurityObjects />
        <ChildChannels>
          <ChannelId>" + Yard + @"</ChannelId>
        </ChildChannels>
      </SecObjectInfo>
    </ChildSecurityObjects>
    <ChildChannels>
      <ChannelId>" + Gate + @"</ChannelId>
    </ChildChannels>
  </RootSecurityObject>
  <UserGroup xmlns=""http://www.vendor.example"">
    <Name>Operators</Name>
    <CanReceiveSound>true</CanReceiveSound>
  </UserGroup>
</Configuration>";

        private static ConfigLoadedEventArgs Load(LoopbackServer server, List<ChannelDescription> channels, XmlSecObjectInfo root)
        {
            ConfigLoadedEventArgs result = null;
            var done = new ManualResetEvent(false);
            ConfigLoader.GetConfigAsync("127.0.0.1", server.Port.ToString(), "op&1", "5f4dcc3b",
                                        (s, a) => { result = a; done.Set(); }, channels, root, null);
            Assert.True(done.WaitOne(10000), "no answer to the config request");
            return result;
        }

        [Fact]
        public void ConfigGivesEnabledChannelsSecurityTreeAndUserGroup()
        {
            // Written without whitespace between the elements, it reads the same.
            foreach (var config in new[] { Config, Regex.Replace(Config, @">\s+<", "><") })
            using (var server = new LoopbackServer((r, s) => LoopbackServer.WriteResponse(s, "text/xml", config)))
            {
                var channels = new List<ChannelDescription>();
                var root = new XmlSecObjectInfo();
                var result = Load(server, channels, root);

                var request = server.NextRequest();
                Assert.Equal("GET", request.Method);
                Assert.StartsWith("/configex?login=op%261&password=5f4dcc3b&random=", request.PathAndQuery);

                Assert.Equal(ConfigLoadedEventArgs.StatusResult.Ok, result.Result);
                Assert.Equal(new[] { Gate, Yard }, channels.ConvertAll(c => c.Id));
                var gate = channels[0];
                Assert.Equal("Gate", gate.Name);
                Assert.True(gate.AllowedArchive && gate.IsSoundOn && !gate.IsSoundArchivingEnabled);
                Assert.Equal(VideoStreamFormats.MJPEG, gate.MainStreamFormat);
                Assert.Equal(VideoStreamFormats.H264, gate.AlternativetreamFormat);
                Assert.Equal(RotationModes.By90ClockwiseDegree, gate.AltStreamRotationMode);
                Assert.Equal(RotationModes.By180Degree, channels[1].MainStreamRotationMode);

                Assert.Equal(new[] { Gate }, root.ChildChannels);
                var floor = Assert.Single(root.ChildSecObjects);
                Assert.Equal("Floor 1", floor.Name);
                Assert.Equal(Floor, floor.Id);
                Assert.Equal(new[] { Yard }, floor.ChildChannels);

                Assert.Equal("Operators", result.UserGroup.Name);
                Assert.True(result.UserGroup.CanReceiveSound);
            }
        }

        [Fact]
        public void AnswerWithoutConfigurationIsIncorrectLoginOrFailure()
        {
            foreach (var answer in new[] { "Incorrect login or password", "Service unavailable", "<Configuration><Channels><ChannelInfo Id=\"7\" IsDisabled=\"false\" />" })
            {
                using (var server = new LoopbackServer((r, s) => LoopbackServer.WriteResponse(s, "text/html", answer)))
                {
                    var channels = new List<ChannelDescription>();
                    var result = Load(server, channels, new XmlSecObjectInfo());
                    Assert.Equal(answer.StartsWith("Incorrect") ? ConfigLoadedEventArgs.StatusResult.IncorrectLogin
                                                                : ConfigLoadedEventArgs.StatusResult.Fail, result.Result);
                    Assert.Empty(channels);
                }
            }
        }
    }
}
