/*
 * Copies group-edited channel settings back onto the original channel objects. ApplyNewSettings
 * first lets the multi-channel settings objects in ObjectSettings apply their pending values.
 * Then, for each edited channel, it finds the original with the same Id and copies connection,
 * archive, motion detection, scheduled task and stream fields onto it, binds the channel to
 * servers within the current user's rights, and copies the disabled flag. The originals and the
 * shared server binding are changed in place; the edited channels are only read.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Configurator.MainMenu;
using Configurator.TabCameras;
using Configurator.TabCamerasForSecObject.CommonConfigLogic;

namespace Configurator.TabCamerasForSecObject
{
	internal static class GroupEditorApplier
	{
		/// <summary>
		/// Edited channels with no original of the same Id are skipped, and originals with no
		/// edited counterpart stay untouched. If two originals share an Id, only the first one
		/// found is updated.
		/// </summary>
		public static void ApplyNewSettings(
			List<SecChannel> originalChannels, 
			List<SecChannel> channelsForModify,
			IAccessRightProvider accessProvider,
			ObjectSettings objectSettings)
		{
			// Runs once per call, before any channel is copied, not once per channel.
			ApplyTextSettings(objectSettings);
			foreach (var channelForModify in channelsForModify)
			{
				// This per-iteration copy is what the lookup lambda captures.
				var currentChannelForModify = channelForModify;
				var originalChannel = originalChannels.FirstOrDefault(channel => channel.Id == currentChannelForModify.Id);
				if (originalChannel == null)
				{
					continue;
				}
				ApplyConnectionSettings(originalChannel, channelForModify);
				ApplyArchiveSettings(originalChannel, channelForModify);
				ApplyMotionDetectionSettings(originalChannel, channelForModify);
				// Uses only the channel Id: the bindings are recorded in the shared
				// ChannelToServersBinding, not on the channel object.
				ApplyChannelToServersBindings(channelForModify.Id, accessProvider, objectSettings);
				ApplyScheduledTaskSettings(originalChannel, channelForModify);
				ApplyStreamSettings(originalChannel, channelForModify);
				originalChannel.IsDisabled = channelForModify.IsDisabled;
			}
		}

		/// <summary>
		/// Each cast yields null when the settings object is of another type, so that part is
		/// skipped instead of throwing.
		/// </summary>
		private static void ApplyTextSettings(ObjectSettings objectSettings)
		{
			(objectSettings.ChannelConnectionSettings as MultiChannelConnectionSettings)?.ApplyTextSettings();
			(objectSettings.ChannelMotionDetectionSettings as MultiChannelMotionDetectionSettings)?.ApplyAnalyzeTemp();
			(objectSettings.ChannelArchiveSettings as MultiChannelArchiveSettings)?.ApplyTextSettings();
		}

		/// <summary>
		/// From the main and alternative stream settings only StreamFormat is taken; their other
		/// fields keep the original values.
		/// </summary>
		private static void ApplyConnectionSettings(SecChannel originalChannel, SecChannel channelForModify)
		{
			originalChannel.Login = channelForModify.Login;
			originalChannel.Password = channelForModify.Password;
			originalChannel.UseAlternativeStream = channelForModify.UseAlternativeStream;
			originalChannel.MainStreamSettings.StreamFormat = channelForModify.MainStreamSettings.StreamFormat;
			originalChannel.AlternativeStreamSettings.StreamFormat = channelForModify.AlternativeStreamSettings.StreamFormat;
			originalChannel.IsSoundOn = channelForModify.IsSoundOn;
			originalChannel.IsTransmitSoundOn = channelForModify.IsTransmitSoundOn;
			originalChannel.IsPTZ = channelForModify.IsPTZ;
			originalChannel.IsIOProcessingOn = channelForModify.IsIOProcessingOn;
			originalChannel.IsNarrow = channelForModify.IsNarrow;
			originalChannel.IsProxyEnabled = channelForModify.IsProxyEnabled;
		}

		private static void ApplyArchiveSettings(SecChannel originalChannel, SecChannel channelForModify)
		{
			originalChannel.ArchiveEnabled = channelForModify.ArchiveEnabled;
			originalChannel.ArchiveMode = channelForModify.ArchiveMode;
			originalChannel.ArchiveSheduleWeekIntervals = channelForModify.ArchiveSheduleWeekIntervals;
			originalChannel.ArchiveStreamType = channelForModify.ArchiveStreamType;
			originalChannel.AllowChangeArchiveStream = channelForModify.AllowChangeArchiveStream;
			originalChannel.ArcRecTempEnabled = channelForModify.ArcRecTempEnabled;
			originalChannel.ArcRecTemp = channelForModify.ArcRecTemp;
			originalChannel.IsSoundRecOn = channelForModify.IsSoundRecOn;
			originalChannel.ArchiveThinningSettings = channelForModify.ArchiveThinningSettings;
			originalChannel.ArchiveMaxDeepnessInDays = channelForModify.ArchiveMaxDeepnessInDays;
			originalChannel.ArchiveMinDeepnessInDays = channelForModify.ArchiveMinDeepnessInDays;
			originalChannel.IsUseDeviceArchive = channelForModify.IsUseDeviceArchive;
			originalChannel.DeviceArchiveSynchronization = channelForModify.DeviceArchiveSynchronization;
			originalChannel.SDVideoStabilizationEnabled = channelForModify.SDVideoStabilizationEnabled;
			originalChannel.SDVideoCorrectionEnabled = channelForModify.SDVideoCorrectionEnabled;
		}

		private static void ApplyMotionDetectionSettings(SecChannel originalChannel, SecChannel channelForModify)
		{
			originalChannel.IsMotionDetectorEnabled = channelForModify.IsMotionDetectorEnabled;
			originalChannel.IsCamMDEnabled = channelForModify.IsCamMDEnabled;
			originalChannel.AnalyzeTemp = channelForModify.AnalyzeTemp;
			originalChannel.AnalyseStreamType = channelForModify.AnalyseStreamType;
			originalChannel.MotionStartEndEventEnabled = channelForModify.MotionStartEndEventEnabled;
			originalChannel.IsUseOprimizedAnalyzeTemp = channelForModify.IsUseOprimizedAnalyzeTemp;
			originalChannel.UseOnlyIFrame = channelForModify.UseOnlyIFrame;
			originalChannel.IsUseAnalyzeTemp = channelForModify.IsUseAnalyzeTemp;
		}

		private static void ApplyChannelToServersBindings(
			System.Guid channelId,
			IAccessRightProvider accessProvider,
			ObjectSettings objectSettings)
		{
			var channelToServersBinding = objectSettings.ChannelToServersBinding;
			// The three checks are independent, so a channel may be bound to any subset of the
			// general, reserving and replication servers, or to none if the user has none of these
			// rights.
			if (accessProvider.CanCurrentUserModifyGeneralServer(channelId))
			{
				channelToServersBinding.BindChannelToGeneralServer(channelId);
			}
			if (accessProvider.CanCurrentUserModifyReservedServer(channelId))
			{
				channelToServersBinding.BindChannelToReservingServer(channelId);
			}
			if (accessProvider.CanCurrentUserModifyReplicationServer(channelId))
			{
				channelToServersBinding.BindChannelToReplicationServer(channelId);
			}
		}

		private static void ApplyScheduledTaskSettings(SecChannel originalChannel, SecChannel channelForModify)
		{
			// An empty edited list leaves the original tasks as they were; a non-empty one
			// replaces them.
			if (channelForModify.SheduledTasksList.Any())
			{
				originalChannel.SheduledTasksList.Clear();
			}
			foreach (var scheduledTask in channelForModify.SheduledTasksList)
			{
				// Adds each task at most once per Id. If the edited list holds tasks A (Id 1), B
				// (Id 2) and C (Id 1), the original ends up with A and B only.
				if (originalChannel.SheduledTasksList.All(t => t.Id != scheduledTask.Id))
				{
					originalChannel.SheduledTasksList.Add(scheduledTask);
				}
			}
		}

		private static void ApplyStreamSettings(SecChannel originalChannel, SecChannel channelForModify)
		{
			originalChannel.IsUseAlternativeDecoder = channelForModify.IsUseAlternativeDecoder;
			originalChannel.IsUseDXVA = channelForModify.IsUseDXVA;
		}
	}
}
