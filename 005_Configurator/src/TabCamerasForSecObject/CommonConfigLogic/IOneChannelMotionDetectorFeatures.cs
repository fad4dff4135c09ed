/*
 * Per-channel motion detector checks. They cover whether it can be turned on or off and whether
 * the internal or device detector is usable. They also cover whether the stream, start/end event,
 * analyze temp and I-frame options apply.
 */
using Gardalor.Config;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
	internal interface IOneChannelMotionDetectorFeatures
	{
		bool CanTurnOnMotionDetector(SecChannel secChannel);
		bool CanTurnOffMotionDetector(SecChannel secChannel);
		bool CanUseInternalMotionDetector(SecChannel secChannel);
		bool CanUseDeviceMotionDetector(SecChannel secChannel);
		bool IsAltStreamTypeForAnalyseEnabled(SecChannel secChannel);
		bool IsMotionStartEndEventEnabled(SecChannel secChannel);
		bool IsInternalMotionDetectorActive(SecChannel secChannel);
		bool CanUseAnalyzeTemp(SecChannel secChannel);
		bool CanUseOnlyIFrame(SecChannel secChannel);
	}
}
