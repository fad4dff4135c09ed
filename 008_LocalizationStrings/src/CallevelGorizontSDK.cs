/*
 * Maps eight property names to fixed translation keys. Reading any property passes its key to
 * LocalizationManager.Instance.Translate and returns that result, and nothing is stored between
 * reads.
 */
namespace Localization.Strings
{
    /// <summary>
    /// Keys here are the two-part form "CallevelGorizontSDK.&lt;PropertyName&gt;", and each is read
    /// afresh on every access.
    /// </summary>
    public static class CallevelGorizontSDK
    {
        public static string CameraPortId => LocalizationManager.Instance.Translate("CallevelGorizontSDK.CameraPortId");

        public static string CameraPortValue => LocalizationManager.Instance.Translate("CallevelGorizontSDK.CameraPortValue");

        public static string PortActivated => LocalizationManager.Instance.Translate("CallevelGorizontSDK.PortActivated");

        public static string PortDeactivated => LocalizationManager.Instance.Translate("CallevelGorizontSDK.PortDeactivated");

        public static string InputPort => LocalizationManager.Instance.Translate("CallevelGorizontSDK.InputPort");

        public static string MDEventZoneNum => LocalizationManager.Instance.Translate("CallevelGorizontSDK.MDEventZoneNum");

        public static string ZoneDefaultName => LocalizationManager.Instance.Translate("CallevelGorizontSDK.ZoneDefaultName");

        /// <summary>
        /// Each key literal is written out by hand rather than built from the property name, so
        /// renaming a property leaves its key unchanged; keep both in step to preserve the two-part
        /// form.
        /// </summary>
        public static string EstablishedAnalogCameraConnection => LocalizationManager.Instance.Translate("CallevelGorizontSDK.EstablishedAnalogCameraConnection");
    }
}
