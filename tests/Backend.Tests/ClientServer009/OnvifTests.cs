using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.ClientServer009
{
    /// <summary>
    /// The ONVIF server hosted on loopback under Mono's WCF, asked with plain SOAP 1.2 as an ONVIF client asks.
    /// </summary>
    public class OnvifTests
    {
        private const string Password = "secret";
        private const string DeviceNs = "http://www.onvif.org/ver10/device/wsdl";
        private const string MediaNs = "http://www.onvif.org/ver10/media/wsdl";

        [Fact]
        public void DeviceServiceTellsTheClockToAnyoneAndItsIdentityToTheOnvifUsersDigest()
        {
            var serverId = Guid.NewGuid();
            string url = DeviceService.BuildDeviceServiceAddress("http://127.0.0.1:" + TestServer.FreePort());
            var host = OnvifServiceHostFactory.CreateHost(new DeviceService(serverId), typeof(IDevice), url,
                DeviceService.BuildDeviceServiceAddress("https://127.0.0.1:" + TestServer.FreePort()), Password, OnvifConstants.Soap12Version);
            host.Open();
            try
            {
                string clock = Post(url, DeviceNs, "<GetSystemDateAndTime xmlns=\"" + DeviceNs + "\"/>", null);
                Assert.Contains("<Year>" + System.DateTime.UtcNow.Year + "</Year>", clock);
                Assert.Contains("UTCDateTime", clock);

                string info = Post(url, DeviceNs, "<GetDeviceInformation xmlns=\"" + DeviceNs + "\"/>", Security("onvif", Password));
                Assert.Contains("<Manufacturer>MelneDor</Manufacturer>", info);
                Assert.Contains("<SerialNumber>" + serverId + "</SerialNumber>", info);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void DigestOfAnotherPasswordOrUserOrNoDigestGetsNoAnswer()
        {
            string url = DeviceService.BuildDeviceServiceAddress("http://127.0.0.1:" + TestServer.FreePort());
            var host = OnvifServiceHostFactory.CreateServiceHost(new DeviceService(Guid.NewGuid()), typeof(IDevice), url, Password, OnvifConstants.Soap12Version);
            host.Open();
            try
            {
                const string body = "<GetDeviceInformation xmlns=\"" + DeviceNs + "\"/>";
                foreach (var security in new[] { Security("onvif", "guess"), Security("admin", Password), null })
                    Assert.DoesNotContain("GetDeviceInformationResponse", Post(url, DeviceNs, body, security));
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void ARepeatedOrOldDigestGetsNoAnswerAndAFreshOneDoes()
        {
            string url = DeviceService.BuildDeviceServiceAddress("http://127.0.0.1:" + TestServer.FreePort());
            var host = OnvifServiceHostFactory.CreateServiceHost(new DeviceService(Guid.NewGuid()), typeof(IDevice), url, Password, OnvifConstants.Soap12Version);
            host.Open();
            try
            {
                const string body = "<GetDeviceInformation xmlns=\"" + DeviceNs + "\"/>";
                string security = Security("onvif", Password);
                Assert.Contains("GetDeviceInformationResponse", Post(url, DeviceNs, body, security));
                Assert.DoesNotContain("GetDeviceInformationResponse", Post(url, DeviceNs, body, security));
                Assert.DoesNotContain("GetDeviceInformationResponse", Post(url, DeviceNs, body, Security("onvif", Password, System.DateTime.UtcNow.AddMinutes(-10))));
                Assert.Contains("GetDeviceInformationResponse", Post(url, DeviceNs, body, Security("onvif", Password)));
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void ServerGroupHandsOutTheProfilesAndRtspAddressesOfTheDistributableStreams()
        {
            var gate = Channel("Gate", VideoStreamFormats.H264);
            gate.UseAlternativeStream = true;
            gate.AlternativeStreamSettings.StreamFormat = VideoStreamFormats.MJPEG;
            gate.IsFaceDetectorEnabled = true;
            var config = new ChannelsConfig(gate, Channel("Yard", VideoStreamFormats.MJPEG), Channel("Off", VideoStreamFormats.H264));
            config.Channels[2].IsDisabled = true;
            int port = TestServer.FreePort();
            var rtsp = new RTSPServerSettings { IsEnabled = true, Port = 8554, IsMjpegEnabled = false };
            var controller = new TestChannels(gate.Id);

            using (OnvifServiceHostGroup.Create(new OnvifServerConfig(port, TestServer.FreePort(), Guid.NewGuid(), rtsp, Password, config, controller)))
            {
                string media = "http://127.0.0.1:" + port + "/onvif/media";

                // Only the H.264 main stream of the enabled channels: MJPEG is off for RTSP.
                string profiles = Post(media, MediaNs, "<GetProfiles xmlns=\"" + MediaNs + "\"/>", Security("onvif", Password));
                var tokens = System.Text.RegularExpressions.Regex.Matches(profiles, "<Profiles token=\"([^\"]+)\"").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value);
                Assert.Equal(new[] { gate.Id + "_main" }, tokens);
                Assert.Contains("<Encoding>H264</Encoding>", profiles);

                string uri = Post(media, MediaNs, "<GetStreamUri xmlns=\"" + MediaNs + "\"><ProfileToken>" + gate.Id + "_main</ProfileToken></GetStreamUri>", Security("onvif", Password));
                Assert.Contains(":8554/rtsp?channelid=" + gate.Id + "&amp;login=onvif&amp;password=" + MD5Helper.MD5Hash(Password), uri);

                const string receiverNs = "http://www.onvif.org/ver10/receiver/wsdl";
                string receivers = Post("http://127.0.0.1:" + port + "/onvif/receiver", receiverNs, "<GetReceivers xmlns=\"" + receiverNs + "\"/>", Security("onvif", Password));
                Assert.Contains("<Token xmlns=\"http://www.onvif.org/ver10/schema\">" + gate.Id + "_main</Token>", receivers);
                Assert.Contains("<Mode>AutoConnect</Mode>", receivers);

                // The face detector of the channel is an analytics engine whose input is the channel's analysed stream.
                const string analyticsNs = "http://www.onvif.org/ver10/analyticsdevice/wsdl";
                string inputs = Post("http://127.0.0.1:" + port + "/onvif/analytics_device", analyticsNs, "<GetAnalyticsEngineInputs xmlns=\"" + analyticsNs + "\"/>", Security("onvif", Password));
                Assert.Contains("token=\"" + gate.Id + "_main\"", inputs);
                Assert.Contains("<Encoding>H264</Encoding>", inputs);

                string multicast = Post(media, MediaNs, "<GetStreamUri xmlns=\"" + MediaNs + "\"><StreamSetup><Stream xmlns=\"http://www.onvif.org/ver10/schema\">RTP-Multicast</Stream></StreamSetup><ProfileToken>" + gate.Id + "_main</ProfileToken></GetStreamUri>", Security("onvif", Password));
                Assert.DoesNotContain("MediaUri", multicast);
                Assert.Contains("Fault", multicast);
            }
        }

        [Fact]
        public void ChannelEventOfAnOnvifTopicReachesTheSubscriberAndTheSubscriptionRenews()
        {
            var gate = Channel("Gate", VideoStreamFormats.H264);
            var config = new ChannelsConfig(gate);
            var channels = new TestChannels(gate.Id);
            channels.Channel.ChDef = gate;
            channels.Channel.EventReceiver = new ChannelEventReceiver(gate.Id);
            channels.Channel.EventReceiver.Start();
            channels.Channel.StartEventsProcessing();
            var provider = new OnvifChannelProvider(config, channels, new RTSPServerSettings(), Password);
            string consumerUrl = "http://127.0.0.1:" + TestServer.FreePort() + "/consumer/";
            string subscriptionUrl = "http://127.0.0.1:" + TestServer.FreePort() + "/onvif/events/" + Guid.NewGuid();

            using (var consumer = new HttpListener())
            using (var distributor = new OnvifEventDistributor(provider, channels))
            {
                consumer.Prefixes.Add(consumerUrl);
                consumer.Start();
                // Subscribe hands this to the operation's end (which Mono's WCF never signals): started here directly.
                SubscriptionManager.InstantiateNewAsync(System.DateTime.UtcNow.AddSeconds(60), new Uri(consumerUrl), Password,
                    distributor, config, subscriptionUrl).Wait(30000);

                // An event of a class without ONVIF topics goes ahead of each plate event: the first notification must still be the plate's.
                var notified = consumer.GetContextAsync();
                for (int i = 0; i < 100 && !notified.Wait(200); i++)
                {
                    channels.Channel.EventReceiver.ReceiveEvent(new PlainEvent());
                    channels.Channel.EventReceiver.ReceiveEvent(new PlateEvent { Plate = "A123" });
                }
                Assert.True(notified.IsCompleted);
                string notify;
                using (var reader = new StreamReader(notified.Result.Request.InputStream))
                    notify = reader.ReadToEnd();
                notified.Result.Response.StatusCode = 202;
                notified.Result.Response.Close();
                Assert.Contains("tns1:VideoAnalytics/NumberPlateRecognized|apkbg:Analytics/NumberPlateRecognized", notify);
                Assert.Contains("Name=\"Plate\" Value=\"A123\"", notify);
                Assert.Contains("Name=\"CameraName\" Value=\"Gate\"", notify);

                const string renewAction = "http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/RenewRequest";
                string renewed = Post(subscriptionUrl, renewAction, "<Renew xmlns=\"http://docs.oasis-open.org/wsn/b-2\"><TerminationTime>PT120S</TerminationTime></Renew>",
                    Addressing(renewAction, subscriptionUrl) + Security("onvif", Password), true);
                Assert.Contains("RenewResponse", renewed);
                string endless = Post(subscriptionUrl, renewAction, "<Renew xmlns=\"http://docs.oasis-open.org/wsn/b-2\"/>",
                    Addressing(renewAction, subscriptionUrl) + Security("onvif", Password), true);
                Assert.DoesNotContain("RenewResponse", endless);
            }
        }

        [Fact]
        public void OnvifUserSignsInToRtspWithTheHashOfTheOnvifPasswordWhileOnvifIsOn()
        {
            var operators = new UserGroup { Id = Guid.NewGuid(), Name = "Operators" };
            var config = new CommonConfig();
            config.UserGroups.Add(operators);
            config.Users.Add(new User { Id = Guid.NewGuid(), Name = "operator", Password = MD5Helper.MD5Hash("op"), Group = operators });
            var authorizator = new Authorizator(new FixedConfig(config));

            var on = new OnvifAuthorizator(authorizator, new OnvifServerSettings(true, Password));
            Assert.Equal("operator", on.TryGetAuthenticatedUser(AuthInfo.CreateFromStrings("operator", MD5Helper.MD5Hash("op"))).Name);
            Assert.NotNull(on.TryGetAuthenticatedUser(AuthInfo.CreateFromStrings("onvif", MD5Helper.MD5Hash(Password).ToUpperInvariant())));
            Assert.Null(on.TryGetAuthenticatedUser(AuthInfo.CreateFromStrings("onvif", MD5Helper.MD5Hash("guess"))));

            var off = new OnvifAuthorizator(authorizator, new OnvifServerSettings(false, Password));
            Assert.Null(off.TryGetAuthenticatedUser(AuthInfo.CreateFromStrings("onvif", MD5Helper.MD5Hash(Password))));
        }

        private static SecChannel Channel(string name, VideoStreamFormats format)
        {
            var channel = new SecChannel { Id = Guid.NewGuid(), Name = name };
            channel.MainStreamSettings.StreamFormat = format;
            return channel;
        }

        /// <summary>A WS-Security UsernameToken with the password digest: Base64(SHA-1(nonce + created + password)).</summary>
        private static string Security(string user, string password, System.DateTime? createdAt = null)
        {
            string created = (createdAt ?? System.DateTime.UtcNow).ToString("yyyy-MM-ddTHH:mm:ssZ");
            var nonce = Guid.NewGuid().ToByteArray();
            byte[] digestInput = nonce.Concat(Encoding.UTF8.GetBytes(created)).Concat(Encoding.UTF8.GetBytes(password)).ToArray();
            string digest;
            using (var sha1 = SHA1.Create())
                digest = Convert.ToBase64String(sha1.ComputeHash(digestInput));
            return "<Security s:mustUnderstand=\"1\" xmlns=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><UsernameToken>" +
                   "<Username>" + user + "</Username><Password>" + digest + "</Password><Nonce>" + Convert.ToBase64String(nonce) + "</Nonce>" +
                   "<Created xmlns=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" + created + "</Created>" +
                   "</UsernameToken></Security>";
        }

        private static string Addressing(string action, string to)
        {
            return "<a:Action s:mustUnderstand=\"1\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" + action + "</a:Action>" +
                   "<a:To s:mustUnderstand=\"1\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" + to + "</a:To>";
        }

        /// <summary>
        /// Posts a SOAP 1.2 envelope. Without WS-Addressing the action goes in the content type as ONVIF clients send it
        /// (the namespace and the operation's element name); a fault or an empty answer comes back as its text.
        /// </summary>
        private static string Post(string url, string actionOrNamespace, string body, string header, bool addressing = false)
        {
            string action = addressing ? null : actionOrNamespace + "/" + System.Text.RegularExpressions.Regex.Match(body, "^<(\\w+)").Groups[1].Value;
            string envelope = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\">" +
                              (header == null ? "" : "<s:Header>" + header + "</s:Header>") + "<s:Body>" + body + "</s:Body></s:Envelope>";
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/soap+xml; charset=utf-8" + (action == null ? "" : "; action=\"" + action + "\"");
            byte[] bytes = Encoding.UTF8.GetBytes(envelope);
            using (var stream = request.GetRequestStream())
                stream.Write(bytes, 0, bytes.Length);
            WebResponse response;
            try
            {
                response = request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        [EventIsUsedInOnvif("tns1:VideoAnalytics/NumberPlateRecognized", "apkbg:Analytics/NumberPlateRecognized")]
        private sealed class PlateEvent : RawEvent
        {
            [EventFieldIsUsedInOnvif] public string Plate;
        }

        private sealed class PlainEvent : RawEvent
        {
        }

        private sealed class ChannelsConfig : IChannelsConfigReader
        {
            public ChannelsConfig(params SecChannel[] channels)
            {
                Channels = channels.ToList();
            }

            public List<SecChannel> Channels { get; private set; }

            public IEnumerable<SecChannel> SecChannels { get { return Channels; } }

            public bool ConfigExists { get { return true; } }

            public ChannelFullConfig FindChannelConfig(Guid channelId)
            {
                var channel = Channels.FirstOrDefault(c => c.Id == channelId);
                return channel == null ? null : new ChannelFullConfig(channel, new ChannelBindings());
            }
        }

        private sealed class FixedConfig : ICommonConfigReader
        {
            private readonly CommonConfig _config;

            public FixedConfig(CommonConfig config)
            {
                _config = config;
            }

            public CommonConfig GetCommonConfig() { return _config; }
        }
    }
}
