using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.Base
{
    public class HttpRequestTests
    {
        /// <summary>Answers one connection with the given response and hands back the request it read.</summary>
        private static Task<string> ServeOnce(TcpListener listener, string response)
        {
            return Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var request = new StringBuilder();
                    var buffer = new byte[1];
                    while (!request.ToString().EndsWith("\r\n\r\n") && stream.Read(buffer, 0, 1) > 0)
                        request.Append((char)buffer[0]);
                    var bytes = Encoding.ASCII.GetBytes(response);
                    stream.Write(bytes, 0, bytes.Length);
                    client.Client.Shutdown(SocketShutdown.Send);
                    return request.ToString();
                }
            });
        }

        [Fact]
        public void DeviceRequestSendsBasicAuthAndReturnsTheBody()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var served = ServeOnce(listener, "HTTP/1.1 200 OK\r\nContent-Type: image/jpeg\r\n\r\nBODY");

            var request = new McHttpWebRequest($"http://127.0.0.1:{port}/snapshot.jpg", McHttpWebRequest.AuthorizationType.Basic, "admin", "secret");
            var body = new StreamReader(request.GetResponseStream()).ReadToEnd();
            request.DisconnectAndFreeResources();
            listener.Stop();

            Assert.Equal("BODY", body);
            Assert.Equal("image/jpeg", request.ContentType);
            Assert.StartsWith("GET /snapshot.jpg HTTP/1.1\r\n", served.Result);
            Assert.Contains("Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:secret")) + "\r\n", served.Result);
        }

        [Fact]
        public void ErrorStatusAndBadUrlsThrow()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            ServeOnce(listener, "HTTP/1.1 401 Unauthorized\r\n\r\n");

            var error = Assert.Throws<Exception>(() => new McHttpWebRequest($"http://127.0.0.1:{port}/").GetResponseStream());
            Assert.Equal("HTTP/1.1 401 Unauthorized : in http response.", error.Message);
            Assert.Throws<Exception>(() => new McHttpWebRequest("rtsp://camera/").GetResponseStream());
            listener.Stop();
        }
    }
}
