using System;
using Gardalor.Config;
namespace Gardalor.IpDevices.Registration
{
    /// <summary>
    /// Информация об полученном по сети видеопотоке: например,
    /// дисклеймер подключения к потоку JPEG или MPEG4:
    /// Устройство, тип устройства, а также протокол и формат потока RTSP или HTTP, TCP или UDP,
    /// единственные изменяемые параметры - сжатие, качество, размер
    /// </summary>
    public class MediaStream_RegInfo
    {
        /// <summary>
        /// Links this stream entry to the DevType_RegInfo with the same DeviceTypeGuid.
        /// </summary>
        public Guid DeviceTypeGuid;         // константный Guid устройства (для создания соединений указанного типа)
        public VideoStreamFormats StreamFormat;        // конструктор должен использоваться с параметром проигрывателя - RawFrame или TCPFramePacket
        public NetworkConnectionTypes ConnectionType;
        /// <summary>
        /// Stream-specific capabilities, as opposed to the device-wide ones in DevType_RegInfo.
        /// </summary>
        public MediaStream_Capabilities Capabilities;
    }
}
