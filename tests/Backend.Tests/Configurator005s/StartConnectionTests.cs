using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Backend.Tests.MainServer041;
using Configurator;
using Configurator.Common;
using Configurator.ConnectToServer;
using Configurator.LicenseInstall;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.GUI.Authentication;
using Gardalor.GUI.SelfDiagnostics;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.Configurator005s
{
    /// <summary>
    /// The configurator's start against the main server: its start window's view model checks the server and connects
    /// to its config storage through AsyncServerConnector / ServerConnector (ServerInfoRequest, the config provider's
    /// requests), as the start window does once the login is given.
    /// </summary>
    public class StartConnectionTests
    {
        [Fact]
        public async Task Start_RightLogin_LoadsTheConfig_WrongPassword_IsToldAndAskedAgain()
        {
            using (var folder = new ServerFolder())
            using (new LicensedServer(folder))
            {
                var start = new Start();
                StartedConnectionParams started = null;
                start.Vm.ConnectWasSuccess += p => started = p;

                Assert.True(await start.Vm.ConnectAsync(Login(folder, "admin"), false));

                Assert.Equal("server test", started.Config.Name);
                Assert.Equal(folder.ServerId, started.ServerId);
                Assert.Empty(start.Shown);

                var refused = new Start();
                refused.Vm.ConnectWasSuccess += p => throw new InvalidOperationException("connected with a wrong password");

                Assert.False(await refused.Vm.ConnectAsync(Login(folder, "wrong"), false));

                Assert.Equal(new[] { Localization.Strings.DordeTec.StatusWindow.WrongUserOrPassword }, refused.Shown);
                Assert.Equal(1, refused.LoginsAsked);
            }
        }

        [Fact]
        public async Task Start_ServerWithoutLicence_OffersTheLicenceAndDoesNotConnect()
        {
            using (var folder = new ServerFolder())
            using (new RunningServer(folder))
            {
                var start = new Start();
                start.Vm.ConnectWasSuccess += p => throw new InvalidOperationException("connected past the licence check");

                Assert.False(await start.Vm.ConnectAsync(Login(folder, "admin"), false));

                Assert.Equal(new[] { "storage licence" }, start.Resolver.Offered);
            }
        }

        private static Credentials Login(ServerFolder folder, string password)
        {
            return new Credentials("127.0.0.1", folder.Port, new AuthInfo("admin", MD5Helper.MD5HashWithCheckEmpty(password)));
        }

        /// <summary>The start window's view model with the real connector, and the user's side recorded.</summary>
        private sealed class Start : Configurator005b.UserMessages, IAuthentificationGetter
        {
            public readonly Resolver Resolver = new Resolver();
            public int LoginsAsked;

            public Start()
            {
                var connector = new ServerConnector();
                Vm = new ConfiguratorStartWindowVm(Resolver, this, new DisabledFeaturesInfo(), this,
                    new AsyncServerConnector(connector), connector, new IssueRaiser(), null, this);
            }

            public ConfiguratorStartWindowVm Vm { get; private set; }

            // The login window: cancelled when asked again.
            public Credentials TryGetCredentials(Credentials currentCredentials, AuthHistoryController authHistoryController)
            {
                LoginsAsked++;
                return null;
            }

            public void SaveLastCredentials(AuthHistoryController authHistoryController) { }
        }

        /// <summary>What the configurator offers for a server it cannot use as it is: recorded, and nothing resolved.</summary>
        private sealed class Resolver : IServerAndStorageProblemsResolver
        {
            public readonly List<string> Offered = new List<string>();

            public Task<bool> TryUnblockServerAsync(Credentials credentials) { Offered.Add("unblock"); return Task.FromResult(false); }

            public bool TryFixStorageIsLostProblem(Credentials credentials, StorageStatus storageStatus, Guid serverId,
                AuthHistoryController authHistoryController, IUserInteractiveService userInteractiveService) { Offered.Add("storage lost"); return false; }

            public bool TryFixStorageWithoutLicenceProblem(Credentials credentials, StorageStatus storageStatus,
                AuthHistoryController authHistoryController, IUserInteractiveService userInteractiveService) { Offered.Add("storage licence"); return false; }

            public void TryUpdateServers(Credentials credentials, StorageConnectionParams storageConnectionParams) { Offered.Add("update"); }

            public LicenseInstallationStatus TryInstallLicense(Credentials credentials, IUserInteractiveService userInteractiveService) { Offered.Add("licence"); return LicenseInstallationStatus.Cancelled; }
        }
    }
}
