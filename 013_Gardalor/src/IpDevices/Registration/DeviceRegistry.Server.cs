using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Registration
{
    /// <summary>An analyst that a plug-in registered: its type, under its id (the type's GUID).</summary>
    public class AnalystRegInfo
    {
        public AnalystRegInfo(Type analystType)
        {
            AnalystType = analystType;
            Id = analystType.GUID;
        }

        public Guid Id { get; private set; }

        public Type AnalystType { get; private set; }
    }

    /// <summary>The main server's use of the registry: the analysts registered beside the device types, and the camera of a channel.</summary>
    public partial class DeviceRegistry
    {
        public Dictionary<Guid, AnalystRegInfo> Analysts { get; } = new Dictionary<Guid, AnalystRegInfo>();

        /// <summary>The registered device types (the server's name of DevTypes).</summary>
        public Dictionary<Guid, DevType_RegInfo> DeviceTypes => DevTypes;

        /// <summary>The camera service of the channel's device type for the channel's connection and streams.</summary>
        public ICameraServiceProvider ConstructCameraService(SecChannel chDef)
        {
            DevType_RegInfo devType;
            if (!DevTypes.TryGetValue(chDef.DevTypeId, out devType) || devType.GetCameraService == null)
                throw new GardalorException("No device type " + chDef.DevTypeId + " is registered for channel " + chDef.Id);
            return devType.GetCameraService(chDef.ExtractConnectionParameters(), new[] { chDef.MainStreamSettings, chDef.AlternativeStreamSettings });
        }
    }
}
