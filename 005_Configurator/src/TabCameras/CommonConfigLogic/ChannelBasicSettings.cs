/*
 * Forwards the channel's basic flags (motion detector, IsSpecialRecorderLicenseActive, alternative
 * stream and doorphone) to the SecChannel given at construction, reading and writing its fields
 * directly.
 */
namespace Configurator.TabCameras.CommonConfigLogic
{
    using Gardalor.Config;

    internal class ChannelBasicSettings : IChannelBasicSettings
    {
        private readonly SecChannel _secChannel;

        public ChannelBasicSettings(SecChannel secChannel)
        {
            this._secChannel = secChannel;
        }

        public bool? IsMotionDetectorActive
        {
            get
            {
                return this._secChannel.IsMotionDetectorEnabled;
            }
            set
            {
                // The nullable setters store null as false, so these getters always return a
                // value.
                this._secChannel.IsMotionDetectorEnabled = value.GetValueOrDefault();
            }
        }

        public bool IsSpecialRecorderLicenseActive
        {
            get
            {
                // Maps onto the channel's IsOnlyRegistratorChannel field under a different name.
                return this._secChannel.IsOnlyRegistratorChannel;
            }
            set
            {
                this._secChannel.IsOnlyRegistratorChannel = value;
            }
        }

        public bool? IsAlternativeStreamActive
        {
            get
            {
                return this._secChannel.UseAlternativeStream;
            }
            set
            {
                this._secChannel.UseAlternativeStream = value.GetValueOrDefault();
            }
        }

        public bool? IsDoorphone
        {
            get
            {
                return this._secChannel.IsDoorphone;
            }
            set
            {
                this._secChannel.IsDoorphone = value.GetValueOrDefault();
            }
        }
    }
}
