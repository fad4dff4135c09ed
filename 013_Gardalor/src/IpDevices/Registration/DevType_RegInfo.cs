using System;
using System.Collections.Generic;
using Gardalor.RealTimeFrameProviding;
using Gardalor.IpDevices.OutputSoundCodecs;
using Gardalor.IpDevices.NetworkPorts;
using Gardalor.IpDevices.Util;
namespace Gardalor.IpDevices.Registration
{
    /// <summary>
    /// Информация об устройстве (точнее, о типе устройства) и его свойствах
    /// (несвязанных с конкретной видеотрансляцией, а являющихся константами типа устройств)
    /// Связана с  классом MediaStream_Capabilities тем, что устройство из классов
    /// унаследованных от DevType_RegInfo должно создавать какие-то конкретные классы,
    /// унаследованные от MediaStream_Capabilities для реализации стандартной функциональности
    /// </summary>
    public class DevType_RegInfo
    {      
        public Guid DeviceTypeGuid;        // константный Guid устройства (для одного типа)
        public Guid[] DeviceAlternativeGuids; // альтернативный Guid устройства (для историй, восстановления списка, пр.)
        public string DevTypeBrandName;    // фирма-производитель
        public string DevTypeModelName;    // название модели
        public DevType_Capabilities Capabilities; //Возможности устройства, независящие от конкретного вида потока
        /// <summary>
        /// Initialized empty, so callers can add resolutions without a null check.
        /// </summary>
        public List<Resolution> AvailableResolutions = new List<Resolution>();
        /// <summary>
        /// Left null until a registration assigns it.
        /// </summary>
        public PanoramicMode[] PanoramicModes;
        public SetDeviceParametersDelegate SetDeviceParameters; // задание параметров для класса DeviceConfig
        public GetCameraServiceDelegate GetCameraService;       // возвращает интерфейс указанной в параметрах камеры
        public GetAdditionalCapabilitiesDelegate GetAdditionalCapabilities; // получение свойств, не указанных в других методах
        public List<ExternalNetworkPortDescriptor> ExternalNetworkPortDescriptors;
        /// <summary>
        /// A device type fills either this fixed codec or the GetOutputSoundCodec delegate; both
        /// are present to serve both cases.
        /// </summary>
        public OutputSoundCodec SupportedOutputSoundCodec;
        public GetOutputSoundCodec GetOutputSoundCodec;
        public GetDiscoveryKitDelegate GetDiscoveryKit;
        public ChangeIpAddressDelegate ChangeIpAddress;
        public ChangeIpAddressRequirements ChangeIpAddressRequirements;
        public DeviceStorageType StorageType;
        /// <summary>
        /// Speeds are stored exactly as the registration gives them. They are not sorted or checked
        /// here.
        /// </summary>
        public double[] ArchivePlaybackSpeeds;
    }

}
