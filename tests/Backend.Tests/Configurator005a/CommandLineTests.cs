using Configurator;
using Gardalor;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.Configurator005a
{
    /// <summary>The configurator's start arguments (those the updater passes when it starts the client again) and the address checks of the storage screens.</summary>
    public class CommandLineTests
    {
        [Fact]
        public void Start_ClientArgumentsOfTheUpdater_GiveTheLogin()
        {
            var args = CommandLineArgs.Parse(new[] { "-server", "10.0.0.5", "-port", "8090", "-user", "admin", "-ph", "HASH", "-usertype", "Standart", "-noautoupdate", "-smoketest" });

            Assert.Equal("10.0.0.5", args.ServerIp);
            Assert.Equal(8090, args.ServerPort);
            Assert.Equal("admin", args.UserName);
            Assert.Equal("HASH", args.PasswordHash);
            Assert.True(args.IsSmokeTest);
            Assert.False(args.InstallLicMode);
            Assert.Equal(MD5Helper.MD5HashWithCheckEmpty("pw"), CommandLineArgs.Parse(new[] { "-pass", "pw", "-port", "x" }).PasswordHash);
            Assert.Equal(Gardalor.Config.Credentials.DefaultPort, CommandLineArgs.Parse(new[] { "-port", "x" }).ServerPort);
        }

        [Fact]
        public void StorageAddresses_LocalHostAndLoopbackAreTold()
        {
            Assert.True("http://localhost:8080/".IsLocalHostOrLoopback());
            Assert.True("http://127.0.0.1:8080/".IsLocalHostOrLoopback());
            Assert.True("http://[::1]:8080/".IsLocalHostOrLoopback());
            Assert.False("http://10.1.2.3:8080/".IsLocalHostOrLoopback());
            Assert.True("http://localhost.localdomain:8080/".ContainsLocalHost());
            Assert.Equal("http://[fe80::1]:8081/", "fe80::1".BuildServerUrl(8081));
            Assert.True("[fe80::1]".IsIPv6());
            Assert.False("10.1.2.3".IsIPv6());
        }
    }
}
