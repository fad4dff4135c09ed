/*
 * Video codec choices whose Description attributes hold dotted keys rather than display text;
 * NotSelected is 0 with an empty description, so an unset default value reads as no choice. The
 * enum is Serializable, so the numbers 0 to 7 are what stored settings keep.
 */
namespace Gardalor.Config
{
    [System.Serializable]
    public enum VideoStreamFormats
    {
        [System.ComponentModel.Description("")]
        NotSelected = 0,
        [System.ComponentModel.Description("Configurator.ChannelSettingsEditor.StreamFormatMJPEG")]
        MJPEG = 1,
        [System.ComponentModel.Description("Configurator.ChannelSettingsEditor.StreamFormatMPEG4_Part2")]
        MPEG4_Part2 = 2,
        [System.ComponentModel.Description("Configurator.ChannelSettingsEditor.StreamFormatH264")]
        H264 = 3,
        [System.ComponentModel.Description("Configurator.ChannelSettingsEditor.StreamFormatH265")]
        Hevc = 4,
        [System.ComponentModel.Description("Configurator.ChannelSettingsEditor.StreamFormatMxPeg")]
        MxPeg = 5,
        [System.ComponentModel.Description("Configurator.ChannelSettingsEditor.StreamFormatH264_CBH_PVT")]
        H264_CBH_PVT = 6,
        [System.ComponentModel.Description("Configurator.ChannelSettingsEditor.StreamFormatH264_CBR_PVT")]
        H264_CBR_PVT = 7
    }
}
