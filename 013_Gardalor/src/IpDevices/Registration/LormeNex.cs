using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Runtime.CompilerServices;
using Gardalor.IpDevices.OutputSoundCodecs;
using Gardalor.IpDevices.Discovery;

#region RelativeSources
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Drawing;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Events;
#endregion

namespace Gardalor.IpDevices.Registration
{
	public delegate OutputSoundCodec GetOutputSoundCodec(ConnectionParameters parameters);

	public struct MediaStream_Capabilities
    {
        public DeviceParameters[] SupportedDeviceParameters;
        public DeviceParameters[] SupportedExtraParameters;
        public ChannelStreamTypes SupportedStreamTypes;
    }
	/// <summary>
	/// Numbering starts at 1, so a default-initialized field of this type (0) matches no defined
	/// connection type and must be treated as unset.
	/// </summary>
	public enum NetworkConnectionTypes
	{
		/// <summary>
		/// The Description text is the human-readable name of each member and is separate from the
		/// member name used in code.
		/// </summary>
		[Description("HTTP")]
		HTTP = 1, 
		[Description("TCP")]
		TCP, 
		[Description("UDP")]
		UDP, 
		[Description("RTP over HTTP")]
		RTPoverHTTP, 
		[Description("RTP over TCP")]
		RTPoverTCP, 
		[Description("RTP over UDP")]
		RTPoverUDP
	}
	public delegate DiscoveryKit GetDiscoveryKitDelegate();

	public delegate bool SetDeviceParametersDelegate(ConnectionParameters conParameters, Gardalor.RealTimeFrameProviding.SubStreamParameters subParameters);
}

namespace Gardalor.NewArchive
{
	/// <summary>
	/// Flags enum: values are bit positions and may be combined with bitwise OR; None (0) means no
	/// archive is selected. Value 4 is not defined here, so a combination never sets that bit
	/// through a named member.
	/// </summary>
	[TypeForwardedFrom("Common")]
	[Flags]
	public enum ArchiveTypes
	{
		None = 0,
		Main = 1,
		Reserved = 2,
		SdCards = 8,
		Duplicate = 16,
		Database = 32
	}
}

namespace Gardalor.IpDevices.Storage.Archive
{
	public delegate void AsyncGetFragmentsResult(DateTime startTime, DateTime endTime, List<ArchiveFragment> fragments);

	/// <summary>
	/// Интерфейс для управления проигрыванием архива
	/// </summary>
	public interface IDeviceArchiveController
	{
		/// <summary>
		/// Запрос на получение фрагментов из устройства
		/// </summary>
		/// <param name="startTime">Время начала</param><param name="endTime">Время окончания</param><param name="resultCallback">Этот метод будет вызван устройством при передаче списка фрагментов</param>
		/// <returns>
		/// В случае успеха возвращает токен, с помощью которого можно отменить запрос
		/// </returns>
		CancellationTokenSource GetFragmentsAsync(DateTime startTime, DateTime endTime, AsyncGetFragmentsResult resultCallback);

		/// <summary>
		/// Настройка проигрывания видео
		/// </summary>
		/// <param name="startTime">Время, с которого начнется поиск кадра для старта</param><param name="dvrSearchMode">Способ поиска кадра Collection{Nearest, Greater}.</param><param name="forward">Направление воспроизведения, true-вперед, false-назад, null - не менять</param><param name="speed">скорость проигрывания: 0 - пауза, 1 - нормальная скорость, от 0.1 до ... - замедление, &lt;0 - ускорение назад</param>
		void SetPlayParameters(DateTime startTime, DvrSearchMode dvrSearchMode, bool? forward, double speed);
	}
}

namespace Gardalor.RealTimeFrameProviding
{
	/// <summary>
	/// Kept only so existing serialized configurations can still be read; renaming or reordering
	/// the fields can stop those configurations from deserializing.
	/// </summary>
	[Obsolete("Left for compatibility configurations. AdditionalNetworkPorts is deprecated")]
	[Serializable]
	public struct AdditionalNetworkPorts
	{
		public int MediaPort;
		public int ControlPort;
		public int EventsPort;
	}

	/// <summary>
	/// How to search frame
	/// </summary>
	public enum DvrSearchMode
	{
		/// <summary>
		/// Найти ближайший
		/// </summary>
		Nearest,
		/// <summary>
		/// Найти первый кадр больше или равный указанному
		/// </summary>
		Greater,
		/// <summary>
		/// The latest recording (what a device archive plays when no parameters were set)
		/// </summary>
		Last,
	}

	/// <summary>
	/// The type is serializable, so renaming or reordering members can change stored values. Info,
	/// Alarm and Error take implicit values 0, 1 and 2 in declaration order.
	/// </summary>
	[Serializable]
	public enum EventCategories
	{
		Info,
		Alarm,
		Error,
		Configuration,
		// A category that a plug-in gives its own events (the plate plug-ins: a pass with the barrier opened).
		UserSpecified1,
		None,
		Security,
		Server,
		System,
	}

	/// <summary>
	/// Values are implicit (High = 0, Middle = 1, Low = 2), so inserting a member shifts every
	/// later value.
	/// </summary>
	public enum EventGenerationFrequency
	{
		High,
		Middle,
		Low
	}

	/// <summary>
	/// Тип инициатора события
	/// </summary>
	[Serializable]
	public enum EventInitiatorTypes
	{
		/// <summary>
		/// Система
		/// </summary>
		System = 0,
		/// <summary>
		/// Пользователь
		/// </summary>
		User = 1,
		/// <summary>
		/// Сценарий
		/// </summary>
		Scenary = 2,
		/// <summary>
		/// Планировщик
		/// </summary>
		Scheduler = 4,
		/// <summary>
		/// Внешняя подсистема
		/// </summary>
		ExternalEvent = 8,
	}

	/// <summary>
	/// Способ сохранения событий в базе
	/// </summary>
	[Serializable]
	public enum EventSaveMode
	{
		/// <summary>
		/// Событие не будет попадать в специальный лог, а так же не будет и в общий
		/// </summary>
		None = 0,
		/// <summary>
		/// Событие попадает только в общий лог
		/// </summary>
		UnifiedLog = 1,
		/// <summary>
		/// Событие попадает только в специальный лог
		/// </summary>
		Special = 2,
		/// <summary>
		/// Событие будет и в общем и в специальном логах
		/// </summary>
		SpecialAndUnifiedLog = 3,
	}

	public delegate void ExecuteCommandDelegate(RawChannelCommand channelCommand);

	public delegate void ExecuteCommandExDelegate(RawChannelCommand channelCommand, bool useBroadcasting);

	/// <summary>
	/// Excluding members from renaming keeps property names stable for code that reaches them by
	/// name, such as reflection or serialization.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true, Feature = "renaming")]
	public interface IArchiveEvent : IComparer, IComparable
	{
		EventCategories EventCategory { get; }

		Guid ChannelId { get; }

		RawEvent RawEvent { get; }
	}

	/// <summary>
	/// Renaming is excluded for the same reason as on IArchiveEvent, so the initiator property
	/// keeps its declared name.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true, Feature = "renaming")]
	public interface IArchiveEventWithInitiator : IArchiveEvent, IComparer, IComparable
	{
		EventInitiator EventInitiator { get; }
	}

	/// <summary>
	/// Renaming is excluded here too, so GetDescription keeps its declared name.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true, Feature = "renaming")]
	public interface IDescribable
	{
		EventTextDescription GetDescription(IToStringConverter converter);
	}

	/// <summary>
	/// Each lookup returns false when it can produce no name; callers should then fall back to
	/// other text and not rely on the out value.
	/// </summary>
	public interface IToStringConverter
	{
		bool TryConvertToChannelName(Guid channelId, out string result);

		bool TryConvertToEventName(Guid eventId, out string result);

		bool TryConvertToEventProcessorName(Guid eventProcessorId, out string result);

		bool TryConvertToAnalystName(Guid analystId, out string result);

		bool TryConvertToUserName(Guid userId, out string result);

		bool TryConvertToChannelStreamTypeName(Gardalor.IpDevices.ChannelStreamTypes channelStreamType, out string result);

		/// <summary>
		/// The zone is identified together with the channel and event type that own it, so all
		/// three identifiers are needed to find it.
		/// </summary>
		bool TryConvertToVideoAnalystZoneName(Guid videoAnalystZoneId, Guid ownerChannelId, Guid ownerEventTypeId, out string zoneName);

		bool TryConvertToVideoAnalystZoneNameWithPredifiendChannelId(Guid videoAnalystZoneId, out string zoneName);

		bool TryConvertToServerName(Guid serverId, out string result);

		bool TryConvertToServerIp(Guid serverId, out string result);

		bool TryConverToSubSystemName(SubSystemTypes subSystemType, out string result);

		bool TryConvertToEventInitiatorTypeName(EventInitiatorTypes eventInitiatorTypes, out string result);

		bool TryConvertToArchiveMarkName(Guid archiveMarkCategoryId, out string result);
	}

	public delegate void ReceiveEventDelegate(RawEvent rawEvent);
}

namespace Gardalor.ScheduledReports
{
	public interface IScheduledReportCapability
	{
		IEnumerable<ScheduledReportType> AvailableReportTypes { get; }
	}

	public interface IScheduledReportGenerator
	{
		Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettings reportSettings, CancellationToken token);

		IScheduledReportCapability Capability { get; }
	}

	public interface IScheduledReportResult
	{
		string ResultSummary { get; }

		ScheduledReportType ReportType { get; }
	}

	/// <summary>
	/// Equality is part of the contract, so implementations should compare Period and
	/// ScheduledReportType consistently with each other.
	/// </summary>
	public interface IScheduledReportSettings : IEquatable<IScheduledReportSettings>
	{
		Gardalor.ScheduledReports.Common.ReportPeriod Period { get; set; }

		ScheduledReportType ScheduledReportType { get; set; }

		bool IsValid();
	}

	public enum ScheduledReportType
	{
		/// <summary>
		/// Each Description holds a localization key and not display text; the key is presumably
		/// resolved to text through ILocalizationManager.Translate.
		/// </summary>
		[Description("Common.Action.Table")]
		Table,
		[Description("Common.Action.Chart")]
		Chart,
		[Description("Common.Action.CsvFile")]
		Csv,
	}
}

namespace Gardalor.Services
{
	public interface IImageCreator
	{
		IReferencedImage GetReferenceImageFromReferenceBytes(DateTime timestamp, Size size, int stride, int bitPerPixel, IReferencedBytes referencedBytes);
	}

	public interface IImageResizer
	{
		/// <summary>
		/// The destination buffer and stride are passed by ref, so the call may replace the array
		/// and report the stride it actually used.
		/// </summary>
		void ScaleBgrV(byte[] bgrV, ref byte[] bgrV1, int srcW, int srcH, int srcNChannels, int srcStride, int dstW, int dstH, ref int dstStride, ScaleQuality quality);

		bool ScaleBgrV(IReferencedImage srcImage, IReferencedImage dstImage, ScaleQuality quality);

		ImageData ScaleImage(ImageData src, Size dstSize, ScaleQuality quality);

		bool ScaleBgrV(ImageData src, IReferencedImage dstImage, ScaleQuality quality);

		/// <summary>
		/// The zoom rectangle uses relative coordinates, so its position and size are fractions of
		/// the original image size rather than pixels. For example, with a 1920x1080 source, a rect
		/// of (0.5, 0.5, 0.5, 0.5) covers the bottom-right quarter starting at pixel (960, 540).
		/// </summary>
		bool ZoomRegion(IReferencedImage originalImage, IReferencedImage outImage, System.Windows.Rect relativeZoomRect);

		ImageData ScaleImageWithLowQuality(ImageData originalImage, int w, int h);

		ImageData ScaleImageWithLowQuality(ImageData originalImage, double scale);
	}

	/// <summary>
	/// Values are implicit (Low = 0, Middle = 1, High = 2); adding or reordering members changes
	/// these values.
	/// </summary>
	public enum ScaleQuality
	{
		Low,
		Middle,
		High
	}
}
namespace Localization
{
	public interface ILocalizationManager
	{
		string Translate(string key);
	}
}
