/*
 * Per-channel archive checks, each taking the SecChannel to test. Device archive use and
 * synchronization each have separate CanTurnOn and CanTurnOff questions rather than one toggle
 * check, so either direction can be asked alone.
 */
using Gardalor.Config;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
	internal interface IOneChannelArchiveFeatures
	{
		bool IsArchiveEnabled(SecChannel secChannel);
		/// <summary>
		/// Separate from IsArchiveEnabled, which asks only about enabled.
		/// </summary>
		bool IsArchiveEnabledAndActive(SecChannel secChannel);
		bool IsArchiveModeBySchedule(SecChannel secChannel);
		bool IsAltStreamForArchiveEnabled(SecChannel secChannel);
		bool IsAllowChangeArchiveStreamEnabled(SecChannel secChannel);
		bool IsArcRecTempActive(SecChannel secChannel);
		bool IsSoundRecOnEnabled(SecChannel secChannel);
		bool IsLayer2ForThinningEnabled(SecChannel secChannel);

		bool CanTurnOffDeviceArchiveUsing(SecChannel secChannel);
		bool CanTurnOnDeviceArchiveUsing(SecChannel secChannel);

		bool CanTurnOffDeviceArchiveSynchronization(SecChannel secChannel);
		bool CanTurnOnDeviceArchiveSynchronization(SecChannel secChannel);
		bool IsSdVideoCorrectionEnabled(SecChannel secChannel);
		bool IsSdVideoStabilizationEnabled(SecChannel secChannel);
	}
}
