/*
 * Supplies translated labels, message text and a mail subject through read-only static properties,
 * each handing a fixed dotted key to LocalizationManager.Instance.Translate when read. Top-level
 * members use two-segment keys such as "McMonitorAgent.MailSubject", while the nested
 * SettingsControl class adds a third segment, as in
 * "McMonitorAgent.SettingsControl.ServerAddressIncorrectMsg". Neither class has fields, so each
 * read repeats the lookup.
 */
namespace Localization.Strings
{
    public static class McMonitorAgent
    {
        public static string LabelServerUrl
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.LabelServerUrl");
            }
        }
		/// <summary>
		/// The LabelCpuOverload, LabelRamOverload and LabelNtwOverload properties and the
		/// Label*Error properties take no arguments; which one is shown for a given condition is
		/// decided by the caller, not here.
		/// </summary>
		public static string LabelCpuOverload
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.LabelCpuOverload");
            }
        }
		public static string LabelRamOverload
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.LabelRamOverload");
            }
        }
		public static string LabelNtwOverload
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.LabelNtwOverload");
            }
        }
		public static string LabelCameraError
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.LabelCameraError");
            }
        }
		public static string LabelRTError
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.LabelRTError");
            }
        }
		public static string LabelArchiveError
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.LabelArchiveError");
            }
        }
		public static string LabelIOError
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.LabelIOError");
            }
        }
		public static string LabelDvrHddError
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.LabelDvrHddError");
            }
        }
		public static string LabelIsAvailableError
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.LabelIsAvailableError");
            }
        }
		/// <summary>
		/// MailSubject and SubjectCameraError are different keys; neither receives a camera or
		/// server address, and CameraAddress and ServerAddress return only the translated text for
		/// their own keys.
		/// </summary>
		public static string MailSubject
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.MailSubject");
            }
        }
		public static string CameraAddress
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.CameraAddress");
            }
        }
		public static string ServerAddress
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.ServerAddress");
            }
        }
		public static string SubjectCameraError
        {
            get
            {
                return LocalizationManager.Instance.Translate("McMonitorAgent.SubjectCameraError");
            }
        }
		
		/// <summary>
		/// Shares its simple name with McMonitorClient.SettingsControl; because both are nested,
		/// code must name the outer class, and the two sets of keys differ in their first segment.
		/// </summary>
		public static class SettingsControl
        {
			public static string ServerAddressIncorrectMsg
            {
                get
                {
                    return LocalizationManager.Instance.Translate("McMonitorAgent.SettingsControl.ServerAddressIncorrectMsg");
                }
            }
			/// <summary>
			/// Returns a fixed translated string; no server address is passed in, so any address
			/// shown in the message has to be added by the caller.
			/// </summary>
			public static string ServerAlreadyExistMsg
            {
                get
                {
                    return LocalizationManager.Instance.Translate("McMonitorAgent.SettingsControl.ServerAlreadyExistMsg");
                }
            }
		}
    }
}
