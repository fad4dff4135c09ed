using System;
using Gardalor.RealTimeFrameProviding;
using Gardalor.IpDevices.Discovery;
using Gardalor.IpDevices.IP;

namespace Gardalor.IpDevices.Registration
{
	/// <summary>
	/// Delegates that a registered device type supplies to the host.
	/// </summary>
	public delegate Gardalor.RealTimeFrameProviding.OnvifDeviceCapabilities GetAdditionalCapabilitiesDelegate(ConnectionParameters parameters);
	public delegate ICameraServiceProvider GetCameraServiceDelegate(ConnectionParameters conParameters, SubStreamParameters[] subParameters);
	public delegate void ChangeIpAddressDelegate(ConnectionParameters connectionParameters, 
				     IpChangeRequiredInfo ipChangeRequiredInfo);


	/// <summary>
	/// Flags; None (0) means no requirement.
	/// </summary>
	[Flags]
	public enum ChangeIpAddressRequirements
	{
		None = 0x00000000,
		
		LinkLocalAddress = 0x00000001,
	}


	/// <summary>
	/// Flags over ulong so a device can declare which parameters it supports.
	/// </summary>
	[Flags]
	public enum DeviceParameters : ulong
	{
		Null = 0x00000000,
		Resolution = 0x000000001,
		FramesPerSecond = 0x00000002,
		Compression = 0x00000004,
		Profile = 0x00000008,
		/// <summary>
		/// The OR of Resolution, FramesPerSecond, Compression and Profile (1|2|4|8).
		/// </summary>
		All = 0x0000000F
	}


    /// <summary>
    /// Capability flags on ulong. The values skip from 0x100 to 0x1000, so new flags must use bits
    /// not yet taken.
    /// </summary>
    [Flags]
    public enum DevType_Capabilities: ulong
    {

        /// <summary>
        ///  Устройство поддерживает подключение к потоку видео. 
        ///  Данный флаг должен быть установлен всеми устройствами, а не только видеокамерами.
        /// </summary>
        SupportsCameras = 0x00000001,



        /// <summary>
        ///  Устройство поддерживает подключение к потоку видео. 
        ///  Дополнительным требованием является наличие обработки порядкового номера сервера.
        ///  Для режима канала устройство будет передавать параметр "SrvId" в команде "/drv/server/0/?" = {0}.
        /// </summary>
        SupportsCamerasAndServers = 0x00000002, 



        /// <summary>
        ///  Устройство поддерживает альтернативный поток видео со специфической поддержкой опций "Альтернативный видеопоток".
        /// </summary>
        SupportsAlternativeVideoStream = 0x00000004, 
        


        /// <summary>
        /// Устройство поддерживает форматоинезависимые параметры.
        /// </summary>
        DeviceParametersFormatIndependent = 0x00000008,


		/// <summary>
		/// Archive capability flags; backward direction only applies when SupportsArchive is set.
		/// </summary>
		SupportsArchive = 0x00000010,
		DeviceSupportsBackwardDirectionInArchive = 0x00000020,
        DeviceIsDvr = 0x00000040,

		
		/// <summary>
		/// Нумерация каналов: Нумерация начинается с единицы. См. описание параметра {0} в API.
		/// </summary>
		ServerStartChannelFromOne = 0x00000080,


		/// <summary>
		/// При получении информации об устройстве отправляется запрос {0}. 
		/// Некоторые блоки могут не поддерживать такой запрос. Установите этот флаг для получения информации об устройстве.
		/// </summary>
		GettingCapabilitiesSupports = 0x00000100,

		/// <summary>
		/// Сняли ограничения с 2-х видеопотоков для панорамных камер
		/// </summary>
		SupportsPanoramicCameras = 0x00001000,


		/// <summary>
		/// Устройство поддерживает управление PTZ камерой.
		/// </summary>
		SupportsPtz = 0x00002000,



		/// <summary>
		/// Устройство поддерживает управление дискретными выходами.
		/// </summary>
		SupportsDigitalOutputs = 0x00004000,



        /// <summary>
        /// Устройство поддерживает управление стеклоочистителем с срыскателем на корпусе.
        /// </summary>
        SupportsWasherAdjusting = 0x00008000,


		
		/// <summary>
		/// В настоящий момент используется только для регистрации видеоанализаторов.
		/// </summary>
		ExternalNetworkPortsRequired = 0x00010000,



		/// <summary>
		/// Повышение четкости СД-видео сигнала.
		/// </summary>
		SupportsSDVideoCorrection = 0x00020000,



		/// <summary>
		/// Устройство поддерживает стабилизацию видео средствами ВМС, в обработке принимают
		/// участие как сервер стабилизации, так и клиент.
		/// </summary>
		SupportsSDVideoStabilization = 0x00040000,
        

        
        /// <summary>
        /// Устройство не поддерживает или плохо поддерживает получение видеопотока и данных архива одновременно.
        /// </summary>
        NotSupportsStorageConcurrentAccess = 0x00080000,



        /// <summary>
        /// Устройство поддерживает домофон.
        /// </summary>
        SupportsDoorphone = 0x00100000,

        /// <summary>The device's own archive can be synchronized into the server's archive (the editor turns it on for a newly chosen model).</summary>
        DeviceArchivingSynchronization_Supported = 0x00200000,

        /// <summary>The device takes no channel number (the editor sets it to 0).</summary>
        ServerCapability_ChannelNumIgnored = 0x00400000,
    }

	/// <summary>
	/// No flags are defined besides None.
	/// </summary>
	[Flags]
	public enum ChangeIpRequirements : long
	{
		None	 = 0x000000000000,
	};
}
