/*
 * Turns three flags into one DetectingType for AnalyseTempIsActiveValidator, and carries the
 * motion-detection settings that validator checks.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.MotionDetection
{
    internal class AnalyseTempIsActiveValidationSettings
    {
        /// <summary>
        /// Null until a flag is set; while null, the getter reports Unknown.
        /// </summary>
        private DetectingType? _selectedDetectingType;

        public DetectingType SelectedDetectingType
        {
            get { return _selectedDetectingType ?? DetectingType.Unknown; }
            set { _selectedDetectingType = value; }
        }

        public IChannelMotionDetectionSettings ChannelMotionDetectionSettings { get; }


        public AnalyseTempIsActiveValidationSettings(IChannelMotionDetectionSettings channelMotionDetectionSettings,
            bool isOptimized, bool isIFramesOnly, bool isFixed)
        {
            ChannelMotionDetectionSettings = channelMotionDetectionSettings;

            // The flags are applied in order and the last true one wins, so Fixed beats
            // IframesOnly, which beats Optimized. For example, isOptimized and isFixed both true
            // give Fixed. If no flag is set, the type stays Unknown.
            if (isOptimized)
                SelectedDetectingType = DetectingType.Optimized;

            if (isIFramesOnly)
                SelectedDetectingType = DetectingType.IframesOnly;

            if (isFixed)
                SelectedDetectingType = DetectingType.Fixed;
        }


        internal enum DetectingType
        {
            Unknown = 0,
            Optimized = 1,
            IframesOnly = 2,
            Fixed = 3
        }
    }
}
