namespace Localization.Strings.Plugins
{
    /// <summary>
    /// Generated accessors for the "Plugins.Integration" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class Integration
    {
        public static class BeltaNo
        {
            public static class Event
            {
                public static string EmployeeGroupName => LocalizationManager.Instance.Translate("Plugins.Integration.BeltaNo.Event.EmployeeGroupName");
            }

            public static class EventLog
            {
                public static string Employee => LocalizationManager.Instance.Translate("Plugins.Integration.BeltaNo.EventLog.Employee");
                public static string Operator => LocalizationManager.Instance.Translate("Plugins.Integration.BeltaNo.EventLog.Operator");
            }
        }
    }
}
