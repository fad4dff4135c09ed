using System;
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.ClientServer009
{
    public class RtspUrlTests
    {
        private static readonly Guid ChannelId = Guid.NewGuid();

        [Fact]
        public void UrlParametersSelectTheChannelModeAndLogin()
        {
            var channels = new Channels();
            RtspParams parameters;
            var url = "rtsp://127.0.0.1:554/?channelid=" + ChannelId + "&mode=archive&speed=50&isforward=false&streamtype=alternative" +
                      "&starttime=" + Uri.EscapeDataString("13.12.2026 10:20:30");
            var header = AuthInfo.CreateFromStrings("operator", "op");

            Assert.True(RtspRequestAuthorizer.TryAuthorize(url, channels, header, out parameters));
            Assert.True(parameters.IsArchiveMode);
            Assert.Equal(20.0, parameters.Speed);
            Assert.False(parameters.IsForward);
            Assert.Equal(StreamTypes.Alternative, parameters.StreamType);
            Assert.Equal(new DateTime(2026, 12, 13, 10, 20, 30, DateTimeKind.Utc), parameters.StartTime);
            // The header's password is hashed before the configuration is asked.
            Assert.Equal(MD5Helper.MD5Hash("op"), channels.AskedPassword);
        }

        [Fact]
        public void UnknownChannelBadParameterWrongLoginAndForbiddenChannelAreRefused()
        {
            var channels = new Channels();
            RtspParams parameters;
            var header = AuthInfo.CreateFromStrings("operator", "op");

            Assert.False(RtspRequestAuthorizer.TryAuthorize("rtsp://h/?channelid=" + Guid.NewGuid(), channels, header, out parameters));
            Assert.False(RtspRequestAuthorizer.TryAuthorize("rtsp://h/?channelid=" + ChannelId + "&speed=fast", channels, header, out parameters));
            Assert.Throws<RtspAuthorizationException>(() =>
                RtspRequestAuthorizer.TryAuthorize("rtsp://h/?channelid=" + ChannelId, channels, AuthInfo.CreateFromStrings("operator", "guess"), out parameters));
            channels.Forbidden = true;
            Assert.False(RtspRequestAuthorizer.TryAuthorize("rtsp://h/?channelid=" + ChannelId, channels, header, out parameters));
        }

        /// <summary>The server's channels as the RTSP server sees them: one channel, and the user operator/op.</summary>
        private sealed class Channels : IChannelAccessController
        {
            public bool Forbidden { get; set; }

            public string AskedPassword { get; private set; }

            public IChannelDescription GetChannelById(Guid channelId)
            {
                return channelId == ChannelId ? new SecChannel { Id = ChannelId, Name = "Gate" } : null;
            }

            public IChannelDescription GetChannelByIndex(int channelIndex)
            {
                return channelIndex == 0 ? GetChannelById(ChannelId) : null;
            }

            public User TryGetAuthorizedUser(string login, string password)
            {
                AskedPassword = password;
                return login == "operator" && password == MD5Helper.MD5Hash("op") ? new User { Name = login } : null;
            }

            public bool IsChannelForbidden(User user, Guid channelId, bool isArchiveMode)
            {
                return Forbidden;
            }

            public bool IsAuthorizationDisabled
            {
                get { return false; }
            }

            public bool IsMjpegAllowed
            {
                get { return true; }
            }
        }
    }
}
