using System;

using Gardalor.RealTimeFrameProviding;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Modes of device detection.
    /// </summary>
    [Flags]
    public enum DevType_Capabilities : ulong
    {
        /// <summary>
        /// Defines the capability of working with direct IP-cameras.
        /// </summary>
        SupportsCameras = 0x0000000000000001,

        /// <summary>
        /// Defines the capability of working with IP-servers
        /// through which cameras can work.
        /// </summary>
        SupportsCamerasAndServers = 0x0000000000000002,

        /// <summary>
        /// Single bit flags; each new value needs its own unused bit.
        /// </summary>
        SupportsAlternativeVideoStream = 0x0000000000000004,

        /// <summary>
        /// Discovery does not depend on the device model.
        /// </summary>
        DeviceParametersFormatIndependent = 0x0000000000000008,

        /// <summary>
        /// The archive-related bits below combine with this one.
        /// </summary>
        DeviceSupportsArchive = 0x0000000000000010,
        
        DeviceSupportsBackwardDirectionInArchive = 0x0000000000000020,

        DeviceIsDvr = 0x0000000000000040,

        ServerStartChannelFromOne = 0x0000000000000080,
         
        /// <summary>
        /// Enable vital setting of media port. When this flag is reset media port will replaced with meaningless value.
        /// </summary>
        ImplicitMediaNetworkPortRequired = 0x0000000000000100,

        /// <summary>
        /// Enable vital setting of control port. When this flag is reset control port will replaced with meaningless value.
        /// </summary>
        ImplicitControlNetworkPortRequired = 0x0000000000000200,
        
        /// <summary>
        /// Enable vital setting of events port. When this flag is reset events port will replaced with meaningless value.
        /// </summary>
        ImplicitEventsNetworkPortRequired = 0x0000000000000400,

        SupportsSDCards = 0x0000000000000800,

        /// <summary>
        /// Свойства PanoramicCameraX определены для устройства.
        /// </summary>
        SupportsPanoramicCameras = 0x0000000000001000,

        //Camera Extensions
         SupportsPtz = 0x0000000000002000,
         /// <summary>
         /// Mirrors the GetPtzController and GetDigitalOutputsController extensions.
         /// </summary>
         SupportsDigitalOutputs = 0x0000000000004000,
    }
}
