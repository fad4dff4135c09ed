// STAND-IN for the device pack's registrar of device types and its type ids (outside the repository). The stand-in
// registers no driver of its own: its device types are those registered with the client's PluginManager. The ids
// of DevTypeUids are fixed GUIDs of this stand-in, not the device pack's.
using System;
using System.Collections.Generic;

namespace Gardalor.IpDevices.Registration
{
    public class DevTypesRegistrarSE
    {
        private static readonly DevTypesRegistrarSE Instance = new DevTypesRegistrarSE();

        public static DevTypesRegistrarSE GetInstance()
        {
            return Instance;
        }

        /// <summary>The registered device types by id.</summary>
        public Dictionary<Guid, DevType_RegInfo> DevTypeRegInfos
        {
            get { return PluginManager.Instance.DeviceTypes; }
        }
    }

    /// <summary>The ids of device types of some brands (a brand with several types has its first and last id).</summary>
    public static class DevTypeUids
    {
        public static class ORW
        {
            public static readonly Guid UidFirst = new Guid("5d3c1a70-2b8e-4f61-9c0a-7e14d2b83f10");
        }

        public static class Acusense
        {
            public static readonly Guid Uid = new Guid("5d3c1a70-2b8e-4f61-9c0a-7e14d2b83f11");
        }

        public static class IpCameraTopLevel
        {
            public static readonly Guid Uid = new Guid("5d3c1a70-2b8e-4f61-9c0a-7e14d2b83f12");
        }

        public static class ACTi
        {
            public static readonly Guid UidLast = new Guid("5d3c1a70-2b8e-4f61-9c0a-7e14d2b83f13");
        }
    }

    /// <summary>The ids of single device types that the camera editors name (this stand-in's fixed GUIDs).</summary>
    public static class DevTypeInfo
    {
        /// <summary>The RTSP camera whose media port the device's own check does not report.</summary>
        public static readonly Guid K_VEXLA_RTSP_CAM = new Guid("5d3c1a70-2b8e-4f61-9c0a-7e14d2b83f14");
    }

    /// <summary>The device pack's information on a camera model: whether its maker verified it with the program.</summary>
    public class CamInfo
    {
        public bool IsVerified { get; set; }
    }
}
