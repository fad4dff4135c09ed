/*
 * Wraps one raw finder report together with its verification outcome: level, priority index,
 * brand, model, credentials and an optional link-local address. A new record starts at NotDetected
 * with no brand. The verification code sets the level and index directly and copies brand, model
 * and credentials from the chosen verificator wrapper. ToString builds the multi-line text used
 * for debug logging.
 */
using System;
using System.Linq;
using System.Net;
using Gardalor.IpDevices.Discovery;
using Gardalor.IpDevices.Registration;

namespace Configurator.CamDiscovery.DiscoveryProcessing
{
    public class VerifiedDeviceInformation
    {
        #region Vars

        /// <summary>
        /// Очиции об устройстве, которая  была считана устройством поиска.<see cref="IDeviceFinder"/>
        /// </summary>
        public DeviceInformation DeviceInformation { get; private set; }


        /// <summary>
        /// Текущий уровень доверия устройства <see cref="VerificationType"/>
        /// </summary>
        public VerificationType VerificationType { get; set; }

        /// <summary>
        /// Position of the identifying tool within its discovery kit; when two records share a
        /// verification level, the lower value wins.
        /// </summary>
        public int Index { get; set; }

        public string BrandName { get; private set; }

        public Guid ModelGuid { get; private set; }

        /// <summary>
        /// Авторизационная информация
        /// </summary>
        public NetworkCredential AuthenticationInformation { get; private set; }

        /// <summary>
        /// Set when a link-local report with the same Mac parameter arrives for this device.
        /// </summary>
        public string LinkLocalAddress { get; set; }
        #endregion

        #region Ctor

        public VerifiedDeviceInformation(DeviceInformation deviceInformation)
        {
            DeviceInformation = deviceInformation;
            VerificationType = VerificationType.NotDetected;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Copies only brand, model and credentials; the caller sets Index and VerificationType
        /// itself.
        /// </summary>
        public void InitializeFromDefineWrapper(VerificatorWrapper verificatorWrapper)
        {
            BrandName = verificatorWrapper.McBrandName;
            ModelGuid = verificatorWrapper.McModelGuid;
            AuthenticationInformation = verificatorWrapper.AuthenticationInformation;
        }
        #endregion

        #region	Additional methods

        public override string ToString()
        {
            string portsString = string.Empty;

            if (DeviceInformation.Ports != null)
            {
                // Pairs are written as key:value followed by a comma and a space, and the trailing
                // separator is trimmed. Example: ports Http 80 and Rtsp 554 give "Http:80,
                // Rtsp:554".
                portsString = DeviceInformation.Ports.Aggregate(portsString,
                    (aggregatedString, portContainer) =>
                    { return aggregatedString + string.Format("{0}:{1}, ", portContainer.Key, portContainer.Value.Value); });
                portsString = portsString.TrimEnd(',', ' ');
            }

            // A missing or empty port collection prints as None.
            if (string.IsNullOrEmpty(portsString))
            {
                portsString = "None";
            }


            string additionalParametersString = string.Empty;
            if (this.DeviceInformation.AdditionalParameters != null)
            {
                // Extra parameters are joined with a comma and no space, then the trailing comma
                // is trimmed; missing or empty ones print as None.
                additionalParametersString = this.DeviceInformation.AdditionalParameters.Aggregate(additionalParametersString,
                    (aggregatedString, addirionalParamContainer) =>
                    { return aggregatedString + string.Format("{0}:{1},", addirionalParamContainer.Key, addirionalParamContainer.Value); });
                additionalParametersString = additionalParametersString.TrimEnd(',', ' ');
            }

            if (string.IsNullOrEmpty(additionalParametersString))
            {
                additionalParametersString = "None";
            }

            string camModelName;
            // The model name comes from the plugin registry entry for ModelGuid, and a GUID with
            // no registry entry prints as Unknown.
            if (PluginManager.GetInstance().DeviceTypes.TryGetValue(this.ModelGuid, out DevType_RegInfo
                modelInfo))
            {
                camModelName = modelInfo.DevTypeModelName;
            }
            else
            {
                
                camModelName = "Unknown";
            }
            
            // Shows both the brand and model reported by the finder and the brand and model chosen
            // by verification, so a mismatch between them shows in the log.
            return string.Format("Address: {0}" +
                                 "\r\nBrandName: {1}" +
                                 "\r\nModelName: {2}" +
                                 "\r\nMcBrandName: {3}" +
                                 "\r\nMcModelName: {4}" +
                                 "\r\nFinderMethod: {5}" +
                                 "\r\nSupportsOnvif: {6}" +
                                 "\r\nVerificationType: {7}" +
                                 "\r\nPorts: {8}" +
                                 "\r\nAdditionalParams: {9}\r\n"
                ,
                DeviceInformation.IpAddress,
                DeviceInformation.BrandName,
                DeviceInformation.ModelName,
                !string.IsNullOrEmpty(BrandName)?BrandName:"Unknown",
                camModelName,
                DeviceInformation.FinderName,
                DeviceInformation.SupportsOnvif,
                VerificationType,
                portsString,
                additionalParametersString);
        }

        #endregion
    }
}
