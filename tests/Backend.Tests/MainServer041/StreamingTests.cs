using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Gardalor;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.MainServer041
{
    /// <summary>The server's ONVIF and RTSP servers as its start hosts them behind its licence check (LicensedServer).</summary>
    public class StreamingTests
    {
        [Fact]
        public void With_onvif_on_the_server_hosts_its_services_and_its_rtsp_server_lets_the_onvif_user_in()
        {
            using (var folder = new ServerFolder())
            {
                var channel = folder.AddChannel(string.Empty);
                int rtspPort = ServerFolder.FreePort();
                folder.Settings.RtspServerSettings = new RTSPServerSettings { IsEnabled = true, Port = rtspPort, IsMjpegEnabled = true };
                folder.Settings.OnvifServerSettings = new OnvifServerSettings(true, "secret");
                using (new LicensedServer(folder))
                {
                    const string deviceNs = "http://www.onvif.org/ver10/device/wsdl";
                    var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + folder.Port + "/onvif/device_service");
                    request.Method = "POST";
                    request.ContentType = "application/soap+xml; charset=utf-8; action=\"" + deviceNs + "/GetSystemDateAndTime\"";
                    var body = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"><s:Body><GetSystemDateAndTime xmlns=\"" + deviceNs + "\"/></s:Body></s:Envelope>");
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                    using (var response = request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream()))
                        Assert.Contains("<Year>" + DateTime.UtcNow.Year + "</Year>", reader.ReadToEnd());

                    // The user "onvif" with the hash of the ONVIF password, as the media service's stream addresses give it.
                    using (var client = new TcpClient("127.0.0.1", rtspPort) { ReceiveTimeout = 20000 })
                    {
                        var describe = Encoding.ASCII.GetBytes("DESCRIBE rtsp://127.0.0.1:" + rtspPort + "/?channelid=" + channel.Id + "&login=onvif&password=" +
                                                               MD5Helper.MD5Hash("secret") + " RTSP/1.0\r\nCSeq: 1\r\n\r\n");
                        client.GetStream().Write(describe, 0, describe.Length);
                        var answer = new StringBuilder();
                        while (!answer.ToString().Contains("\r\n"))
                            answer.Append((char)client.GetStream().ReadByte());
                        Assert.StartsWith("RTSP/1.0 200 OK", answer.ToString());
                    }
                }
            }
        }
    }
}
