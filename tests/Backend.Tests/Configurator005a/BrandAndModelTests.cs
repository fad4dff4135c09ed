using System;
using System.Linq;
using Configurator;
using Configurator.Common;
using Configurator.TabCameras.TabConnection;
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Xunit;

namespace Backend.Tests.Configurator005a
{
    /// <summary>
    /// The camera editor's brand and model choice: a brand offers the kinds of device that its registered models are
    /// (a camera always; a video server, a recorder, a doorphone when one of its models is one), and a kind lists the
    /// models that can be it.
    /// </summary>
    public class BrandAndModelTests : IDisposable
    {
        private const string Brand = "Brand-of-BrandAndModelTests";
        private readonly Guid _camera = Guid.NewGuid();
        private readonly Guid _recorder = Guid.NewGuid();

        public BrandAndModelTests()
        {
            Register(_camera, "Cam", DevType_Capabilities.SupportsCameras);
            Register(_recorder, "Nvr", DevType_Capabilities.SupportsCameras | DevType_Capabilities.DeviceIsDvr);
        }

        private static void Register(Guid id, string model, DevType_Capabilities capabilities)
        {
            PluginManager.Instance.RegisterDevType(new DevType_RegInfo { DeviceTypeGuid = id, DevTypeBrandName = Brand, DevTypeModelName = model, Capabilities = capabilities });
        }

        public void Dispose()
        {
            PluginManager.Instance.DeviceTypes.Remove(_camera);
            PluginManager.Instance.DeviceTypes.Remove(_recorder);
        }

        [Fact]
        public void BrandAndModel_TheBrandsKindsAndEachKindsModels()
        {
            var devices = new AllDevicesInfo();
            var info = new DeviceInfoProvider();

            var kinds = DeviceItemsBuilder.GetDevicesTypesWithNameForSelectedBrand(Brand, info, devices);
            var recorders = DeviceItemsBuilder.GetSelectedSortedModels(Brand, DeviceItemType.Recorder, info, devices);
            var cameras = DeviceItemsBuilder.GetSelectedSortedModels(Brand, DeviceItemType.Camera, info, devices);

            // A recorder (DVR) is a video server too; no model is a doorphone.
            Assert.Equal(new[] { DeviceItemType.Camera, DeviceItemType.VideoServer, DeviceItemType.Recorder }, kinds.Values.ToArray());
            Assert.Equal(_recorder, Assert.Single(recorders.Where(m => m.ItemType == DeviceItemType.Recorder)).TypeId);
            Assert.Equal(new[] { _camera, _recorder }.OrderBy(g => g), cameras.Where(m => m.ItemType == DeviceItemType.Camera).Select(m => m.TypeId).OrderBy(g => g));
            Assert.Empty(DeviceItemsBuilder.GetDevicesTypesWithNameForSelectedBrand("No such brand", info, devices));
        }
    }
}
