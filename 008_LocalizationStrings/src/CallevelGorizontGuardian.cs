namespace Localization.Strings
{
    /// <summary>
    /// This class has no nested classes, so its keys are the two-part form
    /// "CallevelGorizontGuardian.&lt;PropertyName&gt;".
    /// </summary>
    public static class CallevelGorizontGuardian
    {
        public static string ProcessIsStarted => LocalizationManager.Instance.Translate("CallevelGorizontGuardian.ProcessIsStarted");

        /// <summary>
        /// The key literal is spelled "ResetMacrosop" and must stay exactly as written to match the
        /// resource.
        /// </summary>
        public static string ResetMacrosop => LocalizationManager.Instance.Translate("CallevelGorizontGuardian.ResetMacrosop");

        /// <summary>
        /// ProcessIsStarted and ProcessNotStarted are separate keys, each looked up on every read.
        /// </summary>
        public static string ProcessNotStarted => LocalizationManager.Instance.Translate("CallevelGorizontGuardian.ProcessNotStarted");

        public static string GuardianIsStarted => LocalizationManager.Instance.Translate("CallevelGorizontGuardian.GuardianIsStarted");


    }
}
