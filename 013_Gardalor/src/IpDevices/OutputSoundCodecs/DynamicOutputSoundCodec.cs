using System;

namespace Gardalor.IpDevices.OutputSoundCodecs
{
    /// <summary>
    /// Carries no format data; all base fields stay 0.
    /// </summary>
    [Serializable]
    public class DynamicOutputSoundCodec : OutputSoundCodec
    {
        public DynamicOutputSoundCodec()
        {
        }
    }
}
