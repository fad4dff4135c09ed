/*
 * Holds one channel's settings and derives from them whether H.264 is requested, which stream it
 * comes from, and how many degrees to rotate the picture. RequestH264 depends on the global
 * LibState.EnableH264 flag and the channel's own DisableH264. Rotation uses the alternative
 * stream's mode when that stream is H.264, otherwise the main stream's, and is 0 whenever H.264 is
 * not requested.
 */
using System;

namespace SolveTro
{
    public class ChannelDescription
    {
        public Guid Id { get; set; }
        public String Name { get; set; }
        public String DeviceInfo { get; set; }
        public String AttachedToServer { get; set; }
        public bool AllowedArchive { get; set; }
        public bool IsArchivingEnabled { get; set; }
        public VideoStreamFormats MainStreamFormat { get; set; }
        public VideoStreamFormats AlternativetreamFormat { get; set; }
        public RotationModes MainStreamRotationMode { get; set; }
        public RotationModes AltStreamRotationMode { get; set; }

        public bool DisableH264 = false;

        private bool _isSoundOn;
        public bool IsSoundArchivingEnabled = false;
        public bool IsSoundOn
        {
            get { return _isSoundOn; }
            set { _isSoundOn = value; }
        }

        public bool RequestH264()
        {
            if (!LibState.EnableH264) return false;
            if (DisableH264) return false;

            // Either stream being H.264 is enough; the stream then used is chosen by
            // RequestAlternativeStream.
            if (AlternativetreamFormat == VideoStreamFormats.H264 || MainStreamFormat == VideoStreamFormats.H264)
                return true;
            return false;
        }

        /// <summary>
        /// True only when the alternative stream is H.264, independent of the H.264 switches
        /// checked in RequestH264.
        /// </summary>
        public bool RequestAlternativeStream()
        {

            return (AlternativetreamFormat == VideoStreamFormats.H264);

        }

        private RotationModes GetRotationMode()
        {
            if (!RequestH264()) return RotationModes.None;

            return RequestAlternativeStream() ? AltStreamRotationMode : MainStreamRotationMode;
        }

        /// <summary>
        /// Example: with H.264 requested and the alternative stream H.264 in
        /// By90AntiClockwiseDegree mode, the result is 270; any mode not listed gives 0.
        /// </summary>
        public int GetRotationDegree()
        {
            RotationModes mode = GetRotationMode();
            switch (mode)
            {
                case RotationModes.By90ClockwiseDegree:
                    return 90;
                case RotationModes.By180Degree:
                    return 180;
                case RotationModes.By90AntiClockwiseDegree:
                    return 270;
                default:
                    return 0;
            }
        }
    }
}
