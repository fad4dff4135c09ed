// STAND-IN for the device pack's DeviceHelper (outside the repository): the ids of its generic device types and the
// registered device types by id. The ids are fixed GUIDs of this stand-in, not the device pack's.
using System;
using System.Collections.Generic;
using Gardalor.IpDevices.Registration;

namespace Gardalor.Config
{
    public static class DeviceHelper
    {
        /// <summary>A camera by its RTSP/RTP address.</summary>
        public static readonly Guid RtpDeviceGuid = new Guid("5d3c1a70-2b8e-4f61-9c0a-7e14d2b83f01");

        /// <summary>A camera by its HTTP (MJPEG/JPEG) address.</summary>
        public static readonly Guid HttpDeviceGuid = new Guid("5d3c1a70-2b8e-4f61-9c0a-7e14d2b83f02");

        /// <summary>An ONVIF camera.</summary>
        public static readonly Guid OnvifDeviceGuid = new Guid("5d3c1a70-2b8e-4f61-9c0a-7e14d2b83f03");

        /// <summary>A PSIA camera.</summary>
        public static readonly Guid PsiaDeviceGuid = new Guid("5d3c1a70-2b8e-4f61-9c0a-7e14d2b83f04");

        /// <summary>The depth camera (Persee).</summary>
        public static readonly Guid PerseeDeviceGuid = new Guid("5d3c1a70-2b8e-4f61-9c0a-7e14d2b83f05");

        /// <summary>The registered device types by id (DevTypesRegistrarSE's).</summary>
        public static Dictionary<Guid, DevType_RegInfo> GoodNames
        {
            get { return DevTypesRegistrarSE.GetInstance().DevTypeRegInfos; }
        }
    }
}
