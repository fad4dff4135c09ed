/*
 * Declares the settings surface the camera editor works through. IChannelSettings gathers separate
 * interfaces for general, archive, motion detection, analytics, connection, server binding and
 * event processor settings. Most flags are bool? or other nullables, so a value may be null
 * besides its normal range. Paired GetCountOfChannelsWith... methods return how many channels have
 * one option set.
 */
using System;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.SoundAnalysis;
using Gardalor.Config;
using Gardalor.DecodingProviding;
using Gardalor.Schedule;

namespace Configurator.TabCameras.CommonConfigLogic
{
	/// <summary>
	/// IsDisabled is the only settable member here; the sub-settings are read-only references.
	/// </summary>
	internal interface IChannelSettings
	{
		IChannelGeneralSettings ChannelGeneralSettings { get; }
		IChannelArchiveSettings ChannelArchiveSettings { get; }
		IChannelMotionDetectionSettings ChannelMotionDetectionSettings { get; }
		IChannelAnalyticsSettings ChannelAnalyticsSettings { get; }
		IChannelConnectionSettings ChannelConnectionSettings { get; }
		IChannelToServersBinding ChannelToServersBinding { get; }
		Configurator.TabAutomation.ExternalSystems.IChannelEventProcessorsSettings ChannelEventProcessorsSettings { get; }
		string Name { get; }
		bool? IsDisabled { get; set; }
	}

	/// <summary>
	/// Nullable server ids for three roles, each with its own bind, detach and count methods keyed
	/// by channel Guid.
	/// </summary>
	internal interface IChannelToServersBinding
	{

		Guid? GeneralServerId { get; set; }

		Guid? ReservingServerId { get; set; }

		Guid? ReplicationServerId { get; set; }

		void BindChannelToGeneralServer(Guid channelId);

		void BindChannelToReservingServer(Guid channelId);
		void BindChannelToReplicationServer(Guid channelId);

		void DetachChannelFromGeneralServer(Guid channelId);

		void DetachChannelFromReservingServer(Guid channelId);

		void DetachChannelFromReplicationServer(Guid channelId);

		int GetCountOfChannelsWithEnabledServer();

		int GetCountOfChannelsWithEnabledReservedServer();

		int GetCountOfChannelsWithEnabledReplicationServer();
	}

	/// <summary>
	/// Tasks are exposed as IEnumerable only; changes go through add, replace (old and new task)
	/// and remove.
	/// </summary>
	internal interface IChannelScheduledTaskSettings
	{
		Guid SecChannelId { get; }

		int ChannelsCount { get; }

		System.Collections.Generic.IEnumerable<ScheduledTask> ScheduledTasks { get; }

		void AddScheduleTask(ScheduledTask scheduledTask);

		void ReplaceScheduleTask(ScheduledTask oldScheduledTask, ScheduledTask newScheduledTask);

		void RemoveScheduleTask(ScheduledTask scheduledTask);
	}

	/// <summary>
	/// Mixes a plain bool license flag with nullable flags.
	/// </summary>
	internal interface IChannelBasicSettings
	{
		bool IsSpecialRecorderLicenseActive
		{
			get; set;
		}

		bool? IsDoorphone
		{
			set; get;
		}

		bool? IsAlternativeStreamActive { get; set; }
		bool? IsMotionDetectorActive { get; set; }
	}

	/// <summary>
	/// Device storage and thinning live in sub-interfaces reachable from here, and general settings
	/// are reachable again through ChannelGeneralSettings.
	/// </summary>
	internal interface IChannelArchiveSettings
	{
		IChannelGeneralSettings ChannelGeneralSettings { get; }
		IChannelDeviceArchiveSettings DeviceArchiveSettings { get; }
		IChannelArchiveThinningSettings ThinningSettings { get; }

		bool? IsArchiveActive { get; set; }

		/// <summary>
		/// ArchiveMode, schedule intervals and playback speeds are not nullable, unlike most flags
		/// here.
		/// </summary>
		ChannelArchiveModes ArchiveMode { get; set; }

		StreamTypes? ArchiveStreamType { get; set; }
		bool? IsArcRecTempActive { get; set; }

		int? ArcRecTemp { get; set; }

		WeekIntervals ArchiveSheduleWeekIntervals
		{
			get; set;
		}

		System.Collections.Generic.List<double> ArchivePlaybackSpeeds
		{
			get; set;
		}

		/// <summary>
		/// Get-only, apart from the settable IsSoundRecActive below it.
		/// </summary>
		bool IsSoundRecEnabled { get; }

		bool? IsSoundRecActive { get; set; }

		int ArcPreMotionDetectorRecTime { get; set; }

		int ArcPostMotionDetectorRecTime { get; set; }

		bool? IsAllowingChangeArchiveStreamActive { get; set; }

		/// <summary>
		/// Also declared on IChannelArchiveThinningSettings with the same signature.
		/// </summary>
		bool IsArchivingStreamMjpeg();

		int GetCountOfChannelsWithAllowChangeArchiveStream();

		int GetCountOfChannelsWithArchiveRecTempIsActive();
		int GetCountOfChannelsWithArchiveIsActive();

		int GetCountOfChannelsWithSelectedStreamForArchive(StreamTypes selectedStreamType);

		int GetCountOfChannelsWithSoundRecIsActive();

		int GetCountOfChannelsWithArchiveTypeBySchedule();

		int GetCountOfChannelsWithRecordSpeedIsActive();
	}

	/// <summary>
	/// Device archive flags, each nullable bool paired with a matching channel count;
	/// DeviceStorageType has none.
	/// </summary>
	internal interface IChannelDeviceArchiveSettings
	{
		DeviceStorageType DeviceStorageType { get; set; }
		bool? IsDeviceArchiveActive { get; set; }
		bool? IsDeviceArchiveSyncActive { get; set; }
		bool? SdVideoCorrectionIsActive { get; set; }
		bool? SdVideoStabilizationIsActive { get; set; }
		int GetCountOfChannelsWithDeviceArchiveIsActive();

		int GetCountOfChannelsWithArchiveStabilizationIsActive();

		int GetCountOfChannelsWithArchiveCorrectionIsActive();
		int GetCountOfChannelsWithArchiveSyncIsActive();
	}

	/// <summary>
	/// Two thinning layers, each with an on flag and its own layer settings, plus minimum and
	/// maximum depth in days.
	/// </summary>
	internal interface IChannelArchiveThinningSettings
	{
		bool? IsLayer1Active { get; set; }
		bool? IsLayer2Active { get; set; }
		double? ArchiveMinDeepnessInDays { get; set; }

		double? ArchiveMaxDeepnessInDays { get; set; }

		IArchiveLayerThinningSettings Layer1Settings { get; }
		IArchiveLayerThinningSettings Layer2Settings { get; }
		void ApplyTextSettings();

		void ApplyArchiveMinDeepnessInDaysSettings();

		void ApplyArchiveMaxDeepnessInDaysSettings();

		void ApplyLayer1EnabledSettings();

		void ApplyLayer2EnabledSettings();
		int GetCountOfChannelsWithArchiveThinningIsActive();
		bool IsArchivingStreamMjpeg();
	}

	/// <summary>
	/// Zones is a read-only enumerable, so zones change only through AddZone, RemoveZone and
	/// ClearZones.
	/// </summary>
	internal interface IChannelMotionDetectionSettings
	{
		IChannelGeneralSettings ChannelGeneralSettings { get; }
		bool? IsDeviceMotionDetectorActive { get; set; }

		StreamTypes? AnalyseStreamType { get; set; }
		bool? IsUsingOnlyIFrameActive { get; set; }
		bool? IsUsingOptimizedAnalyzeTempActive { get; set; }
		/// <summary>
		/// A method, apart from the nullable IsUsingOnlyIFrameActive flag.
		/// </summary>
		bool IsUsingOnlyIFrameEnabled();
		int? AnalyzeTemp { get; set; }

		bool? IsAnalyzeTempActive { get; set; }

		bool? IsGeneratingMotionStartEndEventsActive { get; set; }

		/// <summary>
		/// Minimum object size is read-only here, unlike the Ix sizes in analytics settings.
		/// </summary>
		float MinObjHeight { get; }
		float MinObjWidth { get; }

		System.Collections.Generic.IEnumerable<MDZoneDef> Zones { get; }

		void AddZone(MDZoneDef zone);

		void RemoveZone(MDZoneDef zone);

		void ClearZones();

		MdConfigModes MdConfigMode { get; set; }

		bool CanChangeAnalyseStreamTypeToAlternative();
		int GetCountOfChannelsWithUsingOptimizedAnalyzeTemp();
		int GetCountOfChannelsWithDeviceMotionDetectorActive();
		int GetCountOfChannelsWithUsingAnalyzeTempIsActive();
		int GetCountOfChannelsWithGeneratingMotionStartEndEventsIsActive();

		int GetCountOfChannelsWithSelectedStreamForAnalyse(StreamTypes streamType);
		int GetCountOfChannelsWithAnalyseTempIsActive();
		int GetCountOfChannelsWithMotionDetectorIsActive();
		int GetCountOfChannelsWithUsingOnlyIFrameIsActive();
	}

	/// <summary>
	/// AnalyseStreamType, IsDeviceMotionDetectorActive and IsSoundActive are get-only here, while
	/// motion settings expose the first two as settable.
	/// </summary>
	internal interface IChannelAnalyticsSettings
	{
		IChannelGeneralSettings ChannelGeneralSettings { get; }

		StreamTypes? AnalyseStreamType { get; }
		bool? IsDeviceMotionDetectorActive { get; }

		bool? IsSoundActive { get; }

		bool IsFaceDetectorActive { get; set; }

		FdModes FaceDetectorMode { get; set; }
		/// <summary>
		/// Per-analyst settings are raw bytes keyed by Guid; the dictionary itself is exposed, so
		/// callers change entries in place.
		/// </summary>
		System.Collections.Generic.Dictionary<Guid, byte[]> AnalystsSettings { get; }

		/// <summary>
		/// Analysts attached for editing, as a mutable List of Guid.
		/// </summary>
		System.Collections.Generic.List<Guid> AttachedAnalystsForEditing { get; }

		bool IsAttachedAnyAnalyst();

		SoundDetectorParameters SoundDetectorSettings
		{
			get; set;
		}

		bool IsSoundDetectorActive { get; set; }
		PerspectiveInitialiseSettings PerspectiveSettings { get; set; }

		bool IsPerspectiveActive { get; set; }
		bool IsInteractiveSearchActive { get; set; }
		bool IsIndexatorActive { get; set; }

		int CameraPositionIndex { get; set; }

		bool MixtureDistributionEnabled { get; set; }

		/// <summary>
		/// Min and max width and height are four independent floats; nothing here ties the minimum
		/// to the maximum.
		/// </summary>
		float MinIxObjHeight { get; set; }
		
		float MinIxObjWidth { get; set; }

		float MaxIxObjWidth { get; set; }
		
		float MaxIxObjHeight { get; set; }

		bool UseAnalysts { get; set; }

		AdditionalDecodingInfo GetAdditionalDecodingInfo();
	}

}
