using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Backend.Tests.ClientServer009;
using Gardalor;
using Gardalor.ClientServer;
using Xunit;

namespace Backend.Tests.Configurator005srvset
{
    /// <summary>
    /// The server settings editor's download of the server's logs: SrvRequestManager hands the answers of a
    /// GetLogsRequest one at a time (the zip's state, then its packets until the one marked last), as the editor writes
    /// them to the file; a login that may not configure is refused.
    /// </summary>
    public class ServerLogsDownloadTests
    {
        [Fact]
        public void Logs_ComeAsTheZipOfTheServersLogFolder_AndAreRefusedToAWrongLogin()
        {
            string marker = "srvset-" + Guid.NewGuid().ToString("N");
            string logFile = Path.Combine(LogDirectoryProvider.GetLogsDirectory(), marker + ".log");
            File.WriteAllText(logFile, marker);
            try
            {
                using (var server = new TestServer())
                {
                    byte[] zip;
                    using (var stream = new MemoryStream())
                    using (var manager = new SrvRequestManager(new GetLogsRequest(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword), 0)))
                    {
                        bool last = false;
                        object received;
                        while (!last && (received = manager.Receive()) != null)
                        {
                            var packet = received as GetLogsRequest.Packet;
                            if (packet == null)
                            {
                                Assert.NotEqual(GetLogsRequest.Status.Error, (GetLogsRequest.Status)received);
                                continue;
                            }
                            Assert.Equal(stream.Length, packet.offset);
                            if (packet.bytes != null)
                                stream.Write(packet.bytes, 0, packet.bytes.Length);
                            last = packet.isLast;
                        }
                        Assert.True(last);
                        zip = stream.ToArray();
                    }

                    using (var archive = new ZipArchive(new MemoryStream(zip)))
                    {
                        var entry = archive.Entries.Single(e => e.Name == marker + ".log");
                        using (var reader = new StreamReader(entry.Open()))
                            Assert.Equal(marker, reader.ReadToEnd());
                    }

                    using (var manager = new SrvRequestManager(new GetLogsRequest(server.Url, TestServer.Credentials("operator", "wrong"), 0)))
                        Assert.ThrowsAny<GardalorException>(() => manager.Receive());
                }
            }
            finally
            {
                File.Delete(logFile);
            }
        }
    }
}
