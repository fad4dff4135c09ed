/*
 * Builds the REST list of device manufacturers and their models from the device structure, asking
 * DeviceCapabilities for each model's feature flags, video formats and external port descriptors.
 * Models are sorted by name within each manufacturer, then the manufacturers by name, so the
 * output order does not depend on the structure's enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.IpDevices.NetworkPorts;
using ConfigStorage.Rest.Objects.DeviceManufacturers;

internal class DeviceManufacturerMapper
{
    /// <summary>
    /// Supplies every per-model capability answer and is set once in the constructor.
    /// </summary>
    private readonly DeviceCapabilities _clientInstanceGetter;

    public DeviceManufacturerMapper(DeviceCapabilities archiveSupportChecker)
    {
        _clientInstanceGetter = archiveSupportChecker;
    }

    public List<RestDeviceManufacturer> GetDeviceManufacturers()
    {
        var result = new List<RestDeviceManufacturer>();

        // Each entry maps a manufacturer name to its model Ids, so a manufacturer with no models
        // still appears, with an empty list.
        foreach (var manufactrerIdKeyValue in CameraServiceFactory.GetDeviceStructure().ModelsByManufacturer)
        {
            var restManufacturer = CreateManufacturer(manufactrerIdKeyValue.Key);
            foreach (var modelId in manufactrerIdKeyValue.Value)
            {
                var restModel = new RestDeviceModel
                {
                    Id = modelId,
                    Name = CameraServiceFactory.GetDeviceStructure().ModelNames[modelId],
                    AltStreamSupported = _clientInstanceGetter.AlternativeStreamIsSupported(modelId),
                    MultiChannelServerSupported = _clientInstanceGetter.DeviceIsVideoServer(modelId),
                    DeviceArchiveSupported = _clientInstanceGetter.ArchiveIsSupported(modelId),
                    PtzSupported = _clientInstanceGetter.PtzIsSupported(modelId),
                    SoundReceivingSupported = _clientInstanceGetter.SoundIsSupported(modelId),
                    SoundTransmittingSupported = _clientInstanceGetter.OutputSoundIsSupported(modelId),
                    IoProcessingEnabledSupported = _clientInstanceGetter.IoIsSupported(modelId),
                    MainVideoStreamFormatsSupported = _clientInstanceGetter.GetMainVideoStreamFormats(modelId),
                    AltVideoStreamFormatsSupported = _clientInstanceGetter.GetAltVideoStreamFormats(modelId),
                    DefaultExternalNetworkPorts = GetDefaultExternalNetworkPorts(modelId)
                };

                restManufacturer.DeviceModels.Add(restModel);
            }
            // CompareOrdinal sorts by character code, so uppercase letters precede lowercase:
            // "Zeta" comes before "alpha" because 'Z' is 90 and 'a' is 97.
            restManufacturer.DeviceModels.Sort((model1, model2) => string.CompareOrdinal(model1.Name, model2.Name));
            result.Add(restManufacturer);
        }
        result.Sort((manufacturer1, manufacturer2) => string.CompareOrdinal(manufacturer1.Name, manufacturer2.Name));

        return result;
    }

    private RestDeviceManufacturer CreateManufacturer(string manufacturerName)
    {
        return new RestDeviceManufacturer
        {
            Name = manufacturerName,
            DeviceModels = new List<RestDeviceModel>()
        };
    }

    private List<int> GetDefaultExternalNetworkPorts(Guid modelId)
    {
        // Null descriptors yield an empty list rather than null, so every model carries a port
        // list.
        var result = new List<int>();
        var portDescriptors = _clientInstanceGetter.GetExternalNetworkPortDescriptors(modelId);
        if (portDescriptors == null)
        {
            return result;
        }
        // Gives one port per descriptor, in descriptor order: descriptors with defaults 80 and 554
        // give [80, 554].
        result = portDescriptors.Select(portDescriptor => portDescriptor.DefaultValue).ToList();

        return result;
    }
}
