/*
 * Detection helper that decodes each data chunk as UTF-8 text. When the text mentions Motion, it
 * reads the Value of a State or IsMotion item as the new state. It passes false for area updating,
 * so no refresh thread runs.
 */
using Gardalor.RealTimeFrameProviding;
using Basic.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace Basic.Device.Alarm.Detection
{
    public class OnvifDetectionHelper : DetectionBaseHelper<ByteDataChunk, DetectionArea>
    {
        public OnvifDetectionHelper(ConnectionParameters conParams, System.Action<System.Windows.Rect[]> proccessMDresults, System.Action processNoDetection)
            : base(conParams, proccessMDresults, processNoDetection, false)
        {
        }

        protected override bool? _ProcessDetectionData(DetectionArea area, ByteDataChunk rawDetectionData)
        {
            string meta = Encoding.UTF8.GetString(rawDetectionData.Buffer, rawDetectionData.BeginOffset, rawDetectionData.Length);
            if (meta.IndexOf("Motion", System.StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                var m = Regex.Match(
                    meta,
                    "Name=(\"State\"|\"IsMotion\")\\s*Value=\"(?<value>\\w+)\"",RegexOptions.IgnoreCase);

                if (m.Success)
                {
                    var match = m.Groups["value"].Value;

                    if (!string.IsNullOrEmpty(match))
                    {
                        // bool.Parse accepts only true or false in any case; a value like 1
                        // throws, and the base class turns that into false.
                        return bool.Parse(match);
                    }
                }
            }
            // Null leaves every area's current state as it is.
            return null;
        }
    }
}
