using Configurator.Common;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005s
{
    /// <summary>
    /// The check before two servers' systems are joined (ConfiguratorStorageHelper's merge): only the same edition, or
    /// Business with Enterprise, and the same licence language.
    /// </summary>
    public class MergeCheckTests
    {
        private static ServerInfo Server(SystemEditions edition, string language)
        {
            return new ServerInfo { LicenseParameters = new LicParams { SystemEdition = edition, Language = language } };
        }

        [Fact]
        public void Merge_EditionsAndLanguages()
        {
            ServersMergeCompatibilityChecker.CheckServersCompatibility(Server(SystemEditions.Business, "ru-RU"), Server(SystemEditions.Enterprise, "ru-RU"));
            ServersMergeCompatibilityChecker.CheckServersCompatibility(Server(SystemEditions.XPro, "en-US"), Server(SystemEditions.XPro, "en-US"));

            Assert.Throws<ConfigProviderException>(() =>
                ServersMergeCompatibilityChecker.CheckServersCompatibility(Server(SystemEditions.Business, "ru-RU"), Server(SystemEditions.XPro, "ru-RU")));
            Assert.Throws<ConfigProviderException>(() =>
                ServersMergeCompatibilityChecker.CheckServersCompatibility(Server(SystemEditions.Enterprise, "ru-RU"), Server(SystemEditions.Enterprise, "en-US")));
        }
    }
}
