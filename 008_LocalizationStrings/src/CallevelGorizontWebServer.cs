/*
 * Returns translated web-server labels through read-only static properties; each one passes a
 * fixed key to LocalizationManager.Instance.Translate on every read and keeps no state of its own.
 */
namespace Localization.Strings
{
    /// <summary>
    /// Web server text sits directly under the outer class, so its keys have only two parts, such
    /// as "CallevelGorizontWebServer.Port".
    /// </summary>
    public static class CallevelGorizontWebServer
    {
        public static string WebServer
        {
            get
            {
                return LocalizationManager.Instance.Translate("CallevelGorizontWebServer.WebServer");
            }
        }
        public static string Port
        {
            get
            {
                return LocalizationManager.Instance.Translate("CallevelGorizontWebServer.Port");
            }
        }
        public static string Connect
        {
            get
            {
                return LocalizationManager.Instance.Translate("CallevelGorizontWebServer.Connect");
            }
        }
        /// <summary>
        /// SwitchOn and SwitchOff, like StatusYes and StatusNo, are pairs of separate keys; no
        /// boolean is taken here, so the caller picks one key of each pair.
        /// </summary>
        public static string SwitchOn
        {
            get
            {
                return LocalizationManager.Instance.Translate("CallevelGorizontWebServer.SwitchOn");
            }
        }
        public static string SwitchOff
        {
            get
            {
                return LocalizationManager.Instance.Translate("CallevelGorizontWebServer.SwitchOff");
            }
        }
        public static string StatusYes
        {
            get
            {
                return LocalizationManager.Instance.Translate("CallevelGorizontWebServer.StatusYes");
            }
        }
        public static string StatusNo
        {
            get
            {
                // Adding a label here means adding a new property whose literal key starts with
                // "CallevelGorizontWebServer.", plus a matching entry in the language data.
                return LocalizationManager.Instance.Translate("CallevelGorizontWebServer.StatusNo");
            }
        }

    }
}
