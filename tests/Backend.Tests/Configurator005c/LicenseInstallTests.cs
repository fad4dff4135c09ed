using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ActivationServerStandIn;
using Backend.Tests.MainServer041;
using Configurator.LicenseInstall;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.LicenseInstall;
using Xunit;

namespace Backend.Tests.Configurator005c
{
    /// <summary>
    /// The licence install wizard: its steps as LicenseInstallerTemplateView runs them (each step's Run), the server's
    /// keys through the real client-server processors, and the activation server's refusing stand-in.
    /// </summary>
    public class LicenseInstallTests : IDisposable
    {
        private readonly RefusingActivationServer _activationServer = new RefusingActivationServer(FreePort());
        private readonly SynchronizationContext _oldContext = SynchronizationContext.Current;

        public LicenseInstallTests()
        {
            Environment.SetEnvironmentVariable("ACTIVATION_SERVICE_URL", _activationServer.Url);
            // The steps post their continuations to the context that created them (the UI thread in the program).
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        }

        public void Dispose()
        {
            SynchronizationContext.SetSynchronizationContext(_oldContext);
            Environment.SetEnvironmentVariable("ACTIVATION_SERVICE_URL", null);
            _activationServer.Dispose();
        }

        [Fact]
        public void Wizard_AgainstTheMainServer_EndsInAnErrorStep_ItsServerDoesNotActivateOnline()
        {
            // The main server as the README starts it, on this machine (its dongle stand-ins find no key).
            using (var folder = new ServerFolder())
            using (new RunningServer(folder))
            {
                var runner = new StepRunner();
                var keysProvider = new ServerLicenseKeysInfoProvider("127.0.0.1", folder.Port, AuthInfo.CreateFromStrings("admin", MD5Helper.MD5Hash("admin")), 5000);
                var wizard = new LicenseInstallerWizard(runner, new ActivationServiceProvider(5000), keysProvider, "127.0.0.1", folder.Port);
                var failed = false;
                wizard.InstallationFailed += () => failed = true;

                wizard.StartInstallation();
                var error = runner.WaitFor<ErrorOccuredVm>();

                Assert.Equal(LicenseInstallErrors.VideoServerNotSupportOnlineActivation, error.LicenseInstallError);
                error.GoNext();
                Assert.True(failed);
            }
        }

        [Fact]
        public void Wizard_OnlineActivation_IsRefused_AndOffersOfflineActivation()
        {
            var keys = new FixedKeys(new LicenseKeyInfo { Id = "1A", LicenseKeyType = LicenseKeyTypes.UsbKey });
            var runner = new StepRunner();
            var wizard = new LicenseInstallerWizard(runner, new ActivationServiceProvider(5000), keys, "127.0.0.1", FreePort());

            wizard.StartInstallation();
            var choice = runner.WaitFor<ChoiceDefaultOrAlternativeVm>();
            Assert.Equal(ChoiceDefaultOrAlternativeVm.DialogTypes.FoundUsbKeyNonActivated, choice.DialogType);
            choice.GoNext();

            // The activation server refuses the ping: the wizard offers to try again or to go offline.
            var retryOrOffline = runner.WaitFor<ChoiceTryOnlineAgainOrOfflineVm>();
            retryOrOffline.IsDefault = false;
            retryOrOffline.GoNext();
            var offline = runner.WaitFor<UsbKeyOfflineLicenseReceiverVm>();

            // A licence file of another key is not installed.
            offline.UsbKeyLicenseData = new byte[] { 1, 2, 3 };
            offline.GoNext();
            Assert.Equal(LicenseInstallErrors.LicenceFileNotMatchUsbId, runner.WaitFor<ErrorOccuredVm>().LicenseInstallError);
            Assert.Empty(keys.Installed);
        }

        [Fact]
        public void ActivationService_StandInRefusesEveryRequest()
        {
            var provider = new ActivationServiceProvider(5000);

            Assert.False(provider.PingActivationService());
            var activation = Assert.Throws<GardalorException>(() => provider.ActivateSoftKey(Guid.NewGuid(), new byte[] { 1, 2 }));
            Assert.Contains("ErrorCode = " + RefusingActivationServer.RefusedErrorCode, activation.Message);
            Assert.Throws<GardalorException>(() => provider.GetSoftKeyLicenseBytes(new SoftKeyInfo(42)));
            Assert.Throws<GardalorException>(() => provider.GetUsbKeyLicenseBytes(new UsbKeyInfo(0x1A)));
        }

        [Fact]
        public void PacketizeC2VBytes_ZipsTheRequestUnderTheActivationCode_WithTheLanguage()
        {
            var code = Guid.NewGuid();
            var c2V = C2VConverter.ValidateAndConvertC2V("<hasp><AdminMode/></hasp>");

            var language = Localization.LocalizationManager.Instance.CurrentLanguage;
            Localization.LocalizationManager.Instance.CurrentLanguage = new System.Globalization.CultureInfo("en-GB");
            byte[] zip;
            try
            {
                zip = LicensePacketizer.PacketizeC2VBytes(c2V, code);
            }
            finally
            {
                Localization.LocalizationManager.Instance.CurrentLanguage = language;
            }

            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                Assert.Equal(new[] { code.ToString("D") + ".McKeyRequest", "language" }, archive.Entries.Select(e => e.FullName));
                Assert.Equal(c2V, ReadAll(archive.Entries[0]));
                Assert.Equal("en-GB", Encoding.UTF8.GetString(ReadAll(archive.Entries[1])));
            }
        }

        [Fact]
        public void ValidateAndConvertC2V_TakesOnlyAnAdminModeRequestWithoutAZeroCrc()
        {
            var bytes = C2VConverter.ValidateAndConvertC2V("<hasp><AdminMode/></hasp>");
            Assert.Equal(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("<hasp><AdminMode/></hasp>")), bytes);

            Assert.Throws<GardalorException>(() => C2VConverter.ValidateAndConvertC2V(null));
            Assert.Throws<GardalorException>(() => C2VConverter.ValidateAndConvertC2V("<hasp/>"));
            Assert.Throws<GardalorException>(() => C2VConverter.ValidateAndConvertC2V("<hasp crc=\"0\"><AdminMode/></hasp>"));
        }

        private static byte[] ReadAll(ZipArchiveEntry entry)
        {
            using (var stream = entry.Open())
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Shows the steps as the wizard's window does: remembers the step and runs it.</summary>
        private sealed class StepRunner : ILicenseInstallTaskRunner
        {
            private readonly List<LicenseInstallStepVm> _steps = new List<LicenseInstallStepVm>();

            public void RunTask(LicenseInstallStepVm step)
            {
                lock (_steps)
                    _steps.Add(step);
                step.Run();
            }

            public T WaitFor<T>() where T : LicenseInstallStepVm
            {
                for (var i = 0; i < 200; i++)
                {
                    lock (_steps)
                    {
                        var last = _steps.LastOrDefault() as T;
                        if (last != null)
                            return last;
                    }
                    Thread.Sleep(50);
                }
                lock (_steps)
                    throw new TimeoutException("The wizard stopped at " + _steps.LastOrDefault());
            }
        }

        /// <summary>A server's keys: the ones given; it supports online activation and keeps what it is given to install.</summary>
        private sealed class FixedKeys : IServerLicenseKeysInfoProvider
        {
            private readonly LicenseKeyInfo[] _keys;
            public readonly List<byte[]> Installed = new List<byte[]>();

            public FixedKeys(params LicenseKeyInfo[] keys)
            {
                _keys = keys;
            }

            public bool IsOnlineLicenseActivationSupported() { return true; }

            public List<LicenseKeyInfo> GetAvailableLicenseKeysInfo() { return _keys.ToList(); }

            public byte[] GetSoftKeyC2VBytes() { throw new NotSupportedException(); }

            public void InstallSoftKeyLicense(byte[] softKeyLicenseBytes) { Installed.Add(softKeyLicenseBytes); }

            public void InstallUsbKeyLicence(byte[] usbKeyLicenseBytes) { Installed.Add(usbKeyLicenseBytes); }
        }
    }
}
