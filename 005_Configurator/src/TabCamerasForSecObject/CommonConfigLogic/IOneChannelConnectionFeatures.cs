/*
 * Per-channel connection capability checks. Main and alternative stream format checks take the
 * VideoStreamFormats value to test; the others take only the channel.
 */
using Gardalor.Config;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
	internal interface IOneChannelConnectionFeatures
	{
		bool IsAltStreamFormatSupported(SecChannel secChannel, VideoStreamFormats streamFormat);
		bool IsAltStreamSupported(SecChannel secChannel);
		bool IsIoSupported(SecChannel secChannel);
		bool IsMainStreamFormatSupported(SecChannel secChannel, VideoStreamFormats streamFormat);
		bool IsOutputSoundSupported(SecChannel secChannel);
		bool IsPtzSupported(SecChannel secChannel);
		bool IsSoundSupported(SecChannel secChannel);
	}
}
