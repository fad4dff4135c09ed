/*
 * Holds one explored device's outcome: its IP address, whether it was configured, a result message
 * and a detail text, all set once in the constructor. CreateFrom builds one from a configured
 * channel. It describes the main stream and, if the channel uses one, the alternative stream, and
 * picks a singular or plural result message from the channel count.
 */
using System.Text;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Strings = Localization.Strings.Configurator.CamDiscovery.DeviceExploringResult;

namespace Configurator.CamDiscovery
{
    public class DeviceExploringResult
    {
        public string IpAddress { get; }

        public DeviceExploringResult(string address, bool wasConfigured, string result, string additionalInfo)
        {
            IpAddress = address;
            WasConfigured = wasConfigured; 
            Result = result;
            AdditionalInfo = additionalInfo;
        }

        public string Result { get; }

        public string AdditionalInfo { get; }

        public bool WasConfigured { get; }

        private static string SubStreamParametersToString(SubStreamParameters parameters, OnvifVideoSourceResolution resolution)
        {            
            // Fills the localized format with stream format, width and height.
            var result = string.Format(Strings.StreamSettingsFormat, parameters.StreamFormat, resolution.Wdith,resolution.Height);
            
            // A frame rate is added only when the channel does not use the camera's own frame-rate
            // setting.
            if (!parameters.IsUsingCamFrameRateSetting)                            
                result += string.Format(" , {0} {1}", parameters.LiveFrameRate, Strings.FramesPerSecond);            
            
            return result;
        }

        public static DeviceExploringResult CreateFrom(SecChannel secChannel, int countChannels)
        {
            var additionalInfoBuilder = new StringBuilder();
            // With an alternative stream the text is: a two-streams line, then the main prefix and
            // main settings, then the alternative prefix and its settings. Otherwise it is a
            // one-stream line and the main settings. Both end with a blank line.
            if(secChannel.UseAlternativeStream)
            {
                additionalInfoBuilder.AppendLine(Strings.TwoStreamsFromCamera);
                additionalInfoBuilder.Append(Strings.MainStreamDescription + " ");
            }
            else            
                additionalInfoBuilder.AppendLine(Strings.OneStreamFromCamera);

            additionalInfoBuilder.AppendLine(SubStreamParametersToString(secChannel.MainStreamSettings, secChannel.OnvifSettings.MainStreamResolution));

            if (secChannel.UseAlternativeStream)
            {
                additionalInfoBuilder.Append(Strings.AltStreamDescription + " ");
                additionalInfoBuilder.AppendLine(SubStreamParametersToString(secChannel.AlternativeStreamSettings, secChannel.OnvifSettings.AlternativeStreamResolution));
            }
            
            additionalInfoBuilder.AppendLine();
            // With countChannels 3, the plural format is filled with 3; any count of 1 or less
            // gives the single-channel message.
            var resultStr = countChannels > 1  ? string.Format(Strings.SeveralChannelsCreated, countChannels) : Strings.OneChannelCreated;
            
            // Results built here always report the device as configured.
            return new DeviceExploringResult(secChannel.Ip, true, resultStr,additionalInfoBuilder.ToString());
        }
    }
}
