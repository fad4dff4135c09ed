/*
 * Turns one ChannelStreamTypes value into its localized display name from StreamTypeNames, for
 * showing stream types in the diagnostic log views.
 */
using Gardalor.IpDevices;
using static Localization.Strings.Configurator.CamDiagnostic;

namespace Configurator.Diagnostic.LogVisualizer
{
    internal class StreamTypeToNameConverter
    {
        /// <summary>
        /// Expects a single stream type, not a combined mask; split a mask first with
        /// StreamTypesToEnumerableStreamTypeConverter.
        /// </summary>
        public static string Convert(ChannelStreamTypes streamType)
        {
            switch (streamType)
            {
                case ChannelStreamTypes.AlternativeVideo:
                    return StreamTypeNames.AlternativeVideo;
                case ChannelStreamTypes.AlternativeSound:
                    return StreamTypeNames.AlternativeSound;
                case ChannelStreamTypes.MainSound:
                    return StreamTypeNames.MainSound;
                case ChannelStreamTypes.MainVideo:
                    return StreamTypeNames.MainVideo;
                case ChannelStreamTypes.MotionDetector:
                    return StreamTypeNames.MotionDetector;
                case ChannelStreamTypes.Alarm:
                    return StreamTypeNames.Alarm;
                case ChannelStreamTypes.OutputSound:
                    return StreamTypeNames.OutputSound;
                // Any value without a case, including a combination such as MainVideo | MainSound,
                // gives an empty string rather than an exception.
                default:
                    return string.Empty;
            }
        }
    }
}
