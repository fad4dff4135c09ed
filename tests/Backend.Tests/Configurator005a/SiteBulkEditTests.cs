using System;
using System.Collections.Generic;
using Configurator;
using Configurator.TabCamerasForSecObject.CommonConfigLogic;
using Gardalor.Config;
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Xunit;

namespace Backend.Tests.Configurator005a
{
    /// <summary>
    /// The site's bulk edit of the cameras' device archive: a value set once goes to every camera of the site, as far
    /// as each camera's device and licence allow (the registered device types say what a device supports).
    /// </summary>
    public class SiteBulkEditTests : IDisposable
    {
        private readonly Guid _sharedStorage = Guid.NewGuid();
        private readonly Guid _ownStorage = Guid.NewGuid();
        private readonly Guid _noArchive = Guid.NewGuid();

        public SiteBulkEditTests()
        {
            Register(_sharedStorage, DevType_Capabilities.SupportsCameras | DevType_Capabilities.SupportsArchive);
            Register(_ownStorage, DevType_Capabilities.SupportsCameras | DevType_Capabilities.SupportsArchive | DevType_Capabilities.NotSupportsStorageConcurrentAccess);
            Register(_noArchive, DevType_Capabilities.SupportsCameras);
        }

        private static void Register(Guid id, DevType_Capabilities capabilities)
        {
            PluginManager.Instance.RegisterDevType(new DevType_RegInfo { DeviceTypeGuid = id, DevTypeBrandName = "ACME", DevTypeModelName = id.ToString(), Capabilities = capabilities });
        }

        public void Dispose()
        {
            PluginManager.Instance.DeviceTypes.Remove(_sharedStorage);
            PluginManager.Instance.DeviceTypes.Remove(_ownStorage);
            PluginManager.Instance.DeviceTypes.Remove(_noArchive);
        }

        [Fact]
        public void DeviceArchive_SetForTheSiteReachesEachCameraThatMayHaveIt()
        {
            var shared = new SecChannel { DevTypeId = _sharedStorage, ArchiveEnabled = false };
            var ownWithArchive = new SecChannel { DevTypeId = _ownStorage, ArchiveEnabled = true };
            var ownWithoutArchive = new SecChannel { DevTypeId = _ownStorage, ArchiveEnabled = false };
            var none = new SecChannel { DevTypeId = _noArchive };
            var recorderOnly = new SecChannel { DevTypeId = _sharedStorage, IsOnlyRegistratorChannel = true, IsUseDeviceArchive = true };
            var channels = new List<SecChannel> { shared, ownWithArchive, ownWithoutArchive, none, recorderOnly };
            var site = new MultiChannelDeviceArchiveSettings(channels, new OneChannelArchiveFeatures(new DeviceInfoProvider()));

            site.IsDeviceArchiveActive = true;

            Assert.True(shared.IsUseDeviceArchive);
            Assert.True(ownWithArchive.IsUseDeviceArchive);
            Assert.False(ownWithoutArchive.IsUseDeviceArchive);
            Assert.False(none.IsUseDeviceArchive);
            Assert.Equal(3, site.GetCountOfChannelsWithDeviceArchiveIsActive());

            // Synchronisation: not for a recording-only channel, nor where the channel's own archive is off and the
            // device's storage cannot be shared.
            site.IsDeviceArchiveSyncActive = true;
            Assert.True(shared.DeviceArchiveSynchronization);
            Assert.True(ownWithArchive.DeviceArchiveSynchronization);
            Assert.False(recorderOnly.DeviceArchiveSynchronization);

            // Off for the site: a recording-only channel on a shared storage keeps its device archive.
            site.IsDeviceArchiveActive = false;
            Assert.False(shared.IsUseDeviceArchive);
            Assert.False(ownWithArchive.IsUseDeviceArchive);
            Assert.True(recorderOnly.IsUseDeviceArchive);
            Assert.Equal(1, site.GetCountOfChannelsWithDeviceArchiveIsActive());
        }
    }
}
