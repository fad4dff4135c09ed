/*
 * Answers a client's version-check query without requiring authentication. It reads client_version
 * and client_type from the dynamic parameters and decides whether that client may run. It logs the
 * outcome through the processor event journal and returns an XML result with an is_allowed flag
 * plus the update server, service path and default parameter set label. The journal reaches this
 * class's logger through the explicit ClientRequestContext members.
 */
using Gardalor;
using System;

namespace Gardalor.ClientServer.XmlProcessors
{
    [Serializable]
    class CheckClientVersionQueryProcessor : XmlQueryProcessor, ClientRequestContext
    {
        private static IMcLogger logger = Logger.CreateLogger("AutoUpdate");

        public CheckClientVersionQueryProcessor(string queryName) : base(queryName) { }
        public override bool NeedAuth { get { return false; } }

        public override XmlQueryResult ProcessXmlQuery(dynamic queryParams)
        {
            string clientVer = queryParams.client_version;
            string clientType = queryParams.client_type ?? string.Empty;

            if (string.IsNullOrEmpty(clientVer)) throw new GardalorException("Не задано поле client_version");

            XmlQueryResult xmlQueryResult = new XmlQueryResult(queryName, true);

            // Starts as true, so if the check below throws, the client is still reported as
            // allowed.
            bool isAllowed = true;

            string msg = "Client (" + clientVer + " " + clientType +") checked for updates. Results: ";

            ClientInfo versionInfo;

            try
            {
                // Blocks only when the client type matches the default label (case-insensitive)
                // and its version is blocked; the short-circuit skips IsBlockedVersion for every
                // other type.
                isAllowed = string.Compare(ApplicationInfo.GetVersionInfo().GetDefaultParamSetLabel(), clientType, StringComparison.InvariantCultureIgnoreCase) != 0 ||
                        !ClientVersionSource.IsBlockedVersion(clientVer);

                msg += isAllowed ? "Allowed" : "FORBIDDEN";
                ProcessorEventJournal.LogRequest(this, msg);
            }
            catch (GardalorException)
            {
                // The message lacks the Allowed/FORBIDDEN suffix here, and no error entry is
                // written.
                ProcessorEventJournal.LogRequest(this, msg);
            }
            catch (Exception ex)
            {
                ProcessorEventJournal.LogRequest(this, msg);
                ProcessorEventJournal.LogError(this, ex, "Не удалось получить информацию о разрешенных версиях клиента. Неизвестная ошибка. hf498ios7ds7");
            }

            xmlQueryResult.AddField("is_allowed", isAllowed ? "1" : "0");

            // Runs outside the try block, so a failure here propagates to the caller.
            versionInfo = ApplicationInfo.GetVersionInfo();

            xmlQueryResult.AddField(FrameHeaderBuilder.updateServerHost, versionInfo.GetUpdateServer());
            xmlQueryResult.AddField(FrameHeaderBuilder.serviceGardalorPath, versionInfo.GetServiceGardalorPath());
            xmlQueryResult.AddField(FrameHeaderBuilder.defaultParamSetLabel, versionInfo.GetDefaultParamSetLabel());

            xmlQueryResult.Msg = msg;

            return xmlQueryResult;
        }

        IMcLogger ClientRequestContext.LoggerInstance
        {
            get { return logger; }
        }

        /// <summary>
        /// Returns the text unchanged.
        /// </summary>
        string ClientRequestContext.GetFormattedLogStr(string info)
        {
            return info;
        }
    }
}
