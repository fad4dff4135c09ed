using System;
using System.IO;
using System.Net;
using Xunit;

namespace Backend.Tests.ClientServer009
{
    public class RawProcessorTests
    {
        [Fact]
        public void WebFilesAreServedFromTheWebFolderOnly()
        {
            var web = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Web");
            Directory.CreateDirectory(web);
            var page = Path.Combine(web, "test009.html");
            var secret = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "secret009.txt");
            File.WriteAllText(page, "<p>hello</p>");
            File.WriteAllText(secret, "secret");
            try
            {
                using (var server = new TestServer())
                {
                    string body;
                    Assert.Equal(HttpStatusCode.OK, server.Get("/web/test009.html?v=2", out body));
                    Assert.Equal("<p>hello</p>", body);

                    Assert.Equal(HttpStatusCode.NotFound, server.Get("/web/..%2Fsecret009.txt", out body));
                    Assert.Equal(HttpStatusCode.NotFound, server.Get("/web/nothing.html", out body));
                }
            }
            finally
            {
                File.Delete(page);
                File.Delete(secret);
            }
        }

        [Fact]
        public void CrossDomainPolicyNeedsNoLoginAndDataNeedsOne()
        {
            using (var server = new TestServer())
            {
                string body;
                Assert.Equal(HttpStatusCode.OK, server.Get("/crossdomain.xml", out body));
                Assert.Contains("<allow-access-from domain=\"*\" />", body);

                Assert.Equal(HttpStatusCode.Unauthorized, server.Get("/data/?session=" + Guid.NewGuid(), out body));
                var wrong = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("admin:wrong"));
                Assert.Equal(HttpStatusCode.Unauthorized, server.Get("/data/?session=" + Guid.NewGuid(), out body, authorization: wrong));
            }
        }

        [Fact]
        public void StatusPageTellsConfigurationStateAndVersion()
        {
            using (var server = new TestServer())
            {
                string body;
                Assert.Equal(HttpStatusCode.OK, server.Get("/status", out body));
                Assert.Contains("Test system", body);
                Assert.Contains(ApplicationInfo.GetVersionInfo().GetFullVersion(), body);

                server.Config = null;
                Assert.Equal(HttpStatusCode.OK, server.Get("/status", out body));
                Assert.Contains(Localization.Strings.ServerLib.HtmlServerNotConfigured, body);
            }
        }
    }
}
