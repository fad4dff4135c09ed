/*
 * Device manufacturers and their models for REST: each manufacturer owns a list of models, and
 * each model states its supported optional features, the formats its main and alternative streams
 * accept, and its default external ports.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ConfigStorage.Rest.Objects.DeviceManufacturers
{
    [Serializable]
    class RestDeviceManufacturer
    {
        public string Name;
        public List< RestDeviceModel > DeviceModels;
    }

    [Serializable]
    class RestDeviceModel
    {
        public Guid Id;
        public string Name;

        public bool? AltStreamSupported;
        public bool? MultiChannelServerSupported;
        public bool? DeviceArchiveSupported;
        public bool? PtzSupported;
        public bool? SoundReceivingSupported;
        public bool? SoundTransmittingSupported;
        public bool? IoProcessingEnabledSupported;

        /// <summary>
        /// ItemConverterType applies the string converter to each list item, so formats appear as
        /// enum names in a JSON array.
        /// </summary>
        [JsonProperty( ItemConverterType = typeof(StringEnumConverter) )]
        public List< VideoStreamFormats > MainVideoStreamFormatsSupported;

        [JsonProperty( ItemConverterType = typeof(StringEnumConverter) )]
        public List< VideoStreamFormats > AltVideoStreamFormatsSupported;

        public List< int > DefaultExternalNetworkPorts;
    }
}
