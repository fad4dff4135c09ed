/*
 * Holds a single setting, the video stream format, in a public mutable field.
 */
using Gardalor.Config;

namespace Gardalor.IpDevices.Storage.SD
{
    public class SDCardParameters
    {
        public VideoStreamFormats Format;
    }
}
