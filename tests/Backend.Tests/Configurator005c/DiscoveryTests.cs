using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Configurator.CamDiscovery;
using Configurator.CamDiscovery.DiscoveryProcessing;
using Configurator.CamDiscovery.Models;
using Configurator.CamDiscovery.ViewModels;
using Gardalor.IpDevices.Discovery;
using Gardalor.IpDevices.Registration;
using Xunit;

namespace Backend.Tests.Configurator005c
{
    /// <summary>
    /// Camera discovery: what the finders of the loaded device plug-ins report is verified and merged per address
    /// (VerificationManager, as DiscoveryManager runs it), and the IP helpers of the address changer.
    /// </summary>
    public class DiscoveryTests : IDisposable
    {
        private readonly Guid _onvifType = Guid.NewGuid();
        private readonly Guid _acmeType = Guid.NewGuid();

        public DiscoveryTests()
        {
            // Two device plug-ins whose discovery kits share one finder: an ONVIF one and a brand.
            Register(_onvifType, "onvif", info => info.SupportsOnvif ? VerificationType.Verified : VerificationType.NotDetected);
            Register(_acmeType, "ACME", info => info.BrandName == "ACME" ? VerificationType.Verified : VerificationType.NotDetected);
        }

        public void Dispose()
        {
            PluginManager.GetInstance().DeviceTypes.Remove(_onvifType);
            PluginManager.GetInstance().DeviceTypes.Remove(_acmeType);
        }

        [Fact]
        public void Discovery_BrandVerifiedDevice_ReplacesTheOnvifOne_AndKeepsItsOnvifData()
        {
            var presented = new List<PresentationDeviceInformation>();
            var manager = new VerificationManager(presented.Add);

            manager.TryToVerifyDevice(Found("10.0.0.5", supportsOnvif: true, mac: "00:11:22:33:44:55", onvifPort: 8000));
            manager.TryToVerifyDevice(Found("10.0.0.5", brand: "ACME"));
            manager.TryToVerifyDevice(Found("10.0.0.5", brand: "ACME"));

            Assert.Equal(new[] { "onvif", "ACME" }, presented.Select(p => p.BrandName));
            var device = presented.Last();
            Assert.Equal(_acmeType, device.ModelGuid);
            Assert.Equal(VerificationType.Verified, device.VerificationType);
            Assert.Equal(8000, device.Ports["OnvifPort"].Value);
            Assert.Equal("00:11:22:33:44:55", device.AdditionalParameters["Mac"]);
        }

        [Fact]
        public void Discovery_RepeatReport_MergesBothItsNewParametersAndItsOnvifSupport()
        {
            var presented = new List<PresentationDeviceInformation>();
            var manager = new VerificationManager(presented.Add);

            manager.TryToVerifyDevice(Found("10.0.0.6", brand: "ACME"));
            manager.TryToVerifyDevice(Found("10.0.0.6", brand: "ACME", supportsOnvif: true, mac: "00:11:22:33:44:66", onvifPort: 8000));

            var device = presented.Last();
            Assert.Equal("00:11:22:33:44:66", device.AdditionalParameters["Mac"]);
            Assert.True(device.SupportsOnvif);
            Assert.Equal(8000, device.Ports["OnvifPort"].Value);
        }

        [Fact]
        public void Discovery_LinkLocalAddress_JoinsTheDeviceWithTheSameMac_OrIsDropped()
        {
            var presented = new List<PresentationDeviceInformation>();
            var manager = new VerificationManager(presented.Add);
            manager.TryToVerifyDevice(Found("10.0.0.7", brand: "ACME", mac: "AA:BB:CC:DD:EE:FF"));

            manager.TryToVerifyDevice(Found("169.254.10.20", brand: "ACME", mac: "aa:bb:cc:dd:ee:ff"));
            manager.TryToVerifyDevice(Found("169.254.10.21", brand: "ACME", mac: "01:01:01:01:01:01"));
            manager.TryToVerifyDevice(Found("169.254.10.22", brand: "ACME"));

            Assert.Equal(2, presented.Count);
            Assert.Equal("10.0.0.7", presented[1].IpAddress);
            Assert.Equal("169.254.10.20", presented[1].LinkLocalAddress);
        }

        [Fact]
        public void DiscoveryManager_PresentsTheFoundCallevelDevices_AsRows()
        {
            // A brand's plug-in whose finder reports what it finds on the network; its verificator knows its brand.
            var callevel = Guid.NewGuid();
            var avtech = Guid.NewGuid();
            var finder = new ReportingFinder(
                Found("10.0.0.30", brand: "CALLEVEL", webPort: 8080, rtspPort: 5554),
                Found("10.0.0.31", brand: "AVTECH"),
                Found("10.0.0.32", brand: "ACME"));
            Register(callevel, "CALLEVEL", info => info.BrandName == "CALLEVEL" ? VerificationType.Verified : VerificationType.NotDetected, finder);
            Register(avtech, "AVTECH", info => info.BrandName == "AVTECH" ? VerificationType.Verified : VerificationType.NotDetected, finder);
            PluginManager.GetInstance().DeviceTypes[callevel].DevTypeModelName = "F3.8 Dome";
            var rows = new List<CallevelGorizontDevInfo>();
            try
            {
                var manager = new DiscoveryManager();
                manager.CallevelGorizontDevicePresented += (s, e) => { lock (rows) rows.Add(e.McDevInfo); };
                manager.StartDiscovery();
                Assert.True(SpinWait.SpinUntil(() => { lock (rows) return rows.Count == 2; }, 5000));
                manager.StopDiscovery();

                // ACME is not a brand of the product: no row. AVTECH devices are shown as CALLEVEL's F3.8 model.
                var first = rows.Single(r => r.Address == "10.0.0.30:8080");
                Assert.Equal("CALLEVEL", first.DefinedBrand);
                Assert.Equal("F3.8 Dome", first.DefinedModel);
                Assert.Equal(5554, first.Ports[554].PortValue);
                var second = rows.Single(r => r.Address == "10.0.0.31");
                Assert.Equal("CALLEVEL", second.DefinedBrand);
                Assert.Equal("F3.8 Dome", second.DefinedModel);
            }
            finally
            {
                PluginManager.GetInstance().DeviceTypes.Remove(callevel);
                PluginManager.GetInstance().DeviceTypes.Remove(avtech);
            }
        }

        [Fact]
        public void IpHelper_ConvertsAndValidatesAddresses()
        {
            Assert.Equal(0x0A000001u, IpHelper.ConvertIpToInt(IPAddress.Parse("10.0.0.1")));
            Assert.Equal("192.168.1.255", IpHelper.ConvertIntToIp(IpHelper.ConvertIpToInt(IPAddress.Parse("192.168.1.254")) + 1).ToString());

            Assert.True(IpHelper.IsValidIp("192.168.0.10"));
            Assert.False(IpHelper.IsValidIp("10.1"));
            Assert.False(IpHelper.IsValidIp("192.168.0.300"));
            Assert.True(IpHelper.IsValidMaskField("255.255.254.0"));
            Assert.True(IpHelper.IsValidMaskField(""));
            Assert.False(IpHelper.IsValidMaskField("255.255.253.0"));
            Assert.True(IpHelper.IsValidGatewayField(null));
            Assert.False(IpHelper.IsValidGatewayField("10.0.0"));
            Assert.True(IpHelper.IsLinkLocalAddress("169.254.3.4"));
        }

        [Fact]
        public void IpChanger_ListsTheVerifiedCamerasWhosePluginChangesAddresses_OnceEach()
        {
            // ACME's plug-in changes addresses on a camera that has its link-local address; the ONVIF one does not change them.
            var acme = PluginManager.GetInstance().DeviceTypes[_acmeType];
            acme.ChangeIpAddress = (connection, change) => { };
            acme.ChangeIpAddressRequirements = ChangeIpAddressRequirements.LinkLocalAddress;
            // Found cameras' rows as the discovery fills them (the brands and models of the plug-ins, then the camera's own).
            var models = new Dictionary<string, List<string>> { { "ACME", new List<string> { "ACME camera" } }, { "onvif", new List<string> { "onvif camera" } } };
            Func<string, string, VerificationType, string, CallevelGorizontDevInfo> row = (ip, brand, verification, linkLocal) => new CallevelGorizontDevInfo
            {
                BrandModelDict = models, Address = ip, DefinedBrand = brand, DeviceVerificationType = verification, LinkLocalAddress = linkLocal,
            };
            var changer = new DevicesIpChangerViewModel();

            changer.FillDeviceList(new[]
            {
                row("10.0.0.5", "ACME", VerificationType.Verified, "169.254.0.5"),
                row("10.0.0.6", "ACME", VerificationType.NotDetected, "169.254.0.6"),
                row("10.0.0.7", "ACME", VerificationType.Verified, null),
                row("10.0.0.8", "onvif", VerificationType.Verified, "169.254.0.8"),
            });
            changer.FillDeviceList(new[] { row("10.0.0.5", "ACME", VerificationType.Verified, "169.254.0.5"), row("10.0.0.9", "ACME", VerificationType.Verified, "169.254.0.9") });

            Assert.Equal(new[] { "10.0.0.5", "10.0.0.9" }, changer.DeviceList.Select(d => d.CurrentAddress).ToArray());
            Assert.All(changer.DeviceList, d => Assert.Equal(_acmeType, d.DeviceId));
            Assert.Equal("10.0.0.9", changer.DeviceList[1].NewAddress);
        }

        [Fact]
        public void IpChanger_ChangesEachCameraThroughItsPlugin_AndTellsARefusedLoginFromOtherErrors()
        {
            // The camera plug-in's address change: the first camera takes it, the second refuses the login, the third fails.
            var asked = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
            PluginManager.GetInstance().DeviceTypes[_acmeType].ChangeIpAddress = (connection, change) =>
            {
                asked[connection.Address] = connection.Login + " " + change.NewAddress + " " + change.SubNetMask + " " + (change.GatewayAddress ?? "no gateway") + " " + change.EnableDHCP;
                if (connection.Address == "10.0.0.6")
                    throw new Gardalor.IpDevices.Exceptions.UnauthorizedException("login refused");
                if (connection.Address == "10.0.0.7")
                    throw new InvalidOperationException("no answer");
            };
            var cameras = new[] { "10.0.0.5", "10.0.0.6", "10.0.0.7" }.Select(ip => new DeviceIpViewModel(_acmeType,
                new CallevelGorizontDevInfo { Address = ip, Login = "admin", Password = "" }) { NewAddress = "192.168.1.20", NewMask = "255.255.255.0", NewGateway = "" }).ToArray();

            var statuses = new DevicesIpChangerModel().SetIpAdresses(cameras);

            Assert.Equal(new[] { IpChangeStatus.Done, IpChangeStatus.AuthorizationError, IpChangeStatus.UnknownError }, cameras.Select(c => statuses[c]).ToArray());
            Assert.Equal("admin 192.168.1.20 255.255.255.0 no gateway False", asked["10.0.0.5"]);
            Assert.Equal(3, asked.Count);
        }

        private void Register(Guid typeId, string brand, Func<DeviceInformation, VerificationType> identify, IDeviceFinder finder = null)
        {
            var kit = new DiscoveryKit { AuthInformation = new NetworkCredential("admin", "") };
            kit.AddTools(finder ?? new TestFinder(), new TestVerificator(identify));
            PluginManager.GetInstance().DeviceTypes[typeId] = new DevType_RegInfo
            {
                DeviceTypeGuid = typeId,
                DevTypeBrandName = brand,
                DevTypeModelName = brand + " camera",
                GetDiscoveryKit = () => kit,
            };
        }

        private static DeviceInformation Found(string ip, string brand = null, bool supportsOnvif = false, string mac = null, int onvifPort = 0, int webPort = 0, int rtspPort = 0)
        {
            var info = new DeviceInformation { IpAddress = ip, FinderType = typeof(TestFinder), FinderName = "test", BrandName = brand, SupportsOnvif = supportsOnvif };
            if (webPort != 0)
                info.Ports["WebPort"] = new DiscoveryPort(webPort, 80);
            if (rtspPort != 0)
                info.Ports["RtspPort"] = new DiscoveryPort(rtspPort, 554);
            if (mac != null)
                info.AdditionalParameters = new Dictionary<string, string> { { "Mac", mac } };
            if (onvifPort != 0)
                info.Ports["OnvifPort"] = new DiscoveryPort(onvifPort, 80);
            return info;
        }

        /// <summary>A finder of a device plug-in; the test hands its results to the verification directly.</summary>
        private sealed class TestFinder : IDeviceFinder
        {
            public string Name { get { return "test"; } }
            public void StartSearch() { }
            public void StopSearch() { }
            public event EventHandler<DeviceFoundArgs> DeviceFound { add { } remove { } }
        }

        /// <summary>A finder of a device plug-in that reports the devices it finds once its search starts.</summary>
        private sealed class ReportingFinder : IDeviceFinder
        {
            private readonly DeviceInformation[] _devices;

            public ReportingFinder(params DeviceInformation[] devices)
            {
                _devices = devices;
            }

            public string Name { get { return "reporting"; } }
            public void StartSearch()
            {
                foreach (var device in _devices)
                {
                    device.FinderType = GetType();
                    DeviceFound?.Invoke(this, new DeviceFoundArgs(device));
                }
            }
            public void StopSearch() { }
            public event EventHandler<DeviceFoundArgs> DeviceFound;
        }

        private sealed class TestVerificator : IDeviceVerificator
        {
            private readonly Func<DeviceInformation, VerificationType> _identify;

            public TestVerificator(Func<DeviceInformation, VerificationType> identify)
            {
                _identify = identify;
            }

            public VerificationType IdentifyDevice(DeviceInformation deviceInformation) { return _identify(deviceInformation); }

            public int CompareTo(IDeviceVerificator other) { return 0; }
        }
    }
}
