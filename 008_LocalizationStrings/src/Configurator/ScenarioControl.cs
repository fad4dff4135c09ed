namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.ScenarioControl" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class ScenarioControl
    {
        public static string AnalystIsNotConfiguratedForSecCannel => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.AnalystIsNotConfiguratedForSecCannel");
        public static string AnalystIsNotConfiguratedForSecObject => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.AnalystIsNotConfiguratedForSecObject");
        public static string AnalystIsNotEnabledForSecCannel => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.AnalystIsNotEnabledForSecCannel");
        public static string AnalystIsNotEnabledForSecObject => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.AnalystIsNotEnabledForSecObject");
        public static string MotionDetectorIsNotEnabledForSecCannel => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.MotionDetectorIsNotEnabledForSecCannel");
        public static string MotionDetectorIsNotEnabledForSecObject => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.MotionDetectorIsNotEnabledForSecObject");
        public static string NeedToConfigurateAnalyst => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.NeedToConfigurateAnalyst");
        public static string NeedToEnableAnalyst => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.NeedToEnableAnalyst");
        public static string NeedToEnableMotionDetector => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.NeedToEnableMotionDetector");
        public static string ActionSettings => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.ActionSettings");
        public static string ActionForCameras => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.ActionForCameras");
        public static string AddConditionHint => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.AddConditionHint");
        public static string AdjustSchedule => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.AdjustSchedule");
        public static string Comparison => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.Comparison");
        public static string ComparisonBigger => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.ComparisonBigger");
        public static string ComparisonEqual => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.ComparisonEqual");
        public static string ComparisonLike => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.ComparisonLike");
        public static string ComparisonNotEqual => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.ComparisonNotEqual");
        public static string ComparisonSmaller => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.ComparisonSmaller");
        public static string ComparisonSmallerOrEqual => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.ComparisonSmallerOrEqual");
        public static string ComparsionBiggerOrEqual => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.ComparsionBiggerOrEqual");
        public static string Conditions => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.Conditions");
        public static string DeleteActionHint => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.DeleteActionHint");
        public static string DeleteConditionHint => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.DeleteConditionHint");
        public static string ErrorWhenAddConditionForChannel => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.ErrorWhenAddConditionForChannel");
        public static string ErrorWhenAddConditionForSecObject => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.ErrorWhenAddConditionForSecObject");
        public static string EventAttribute => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.EventAttribute");
        public static string InAllChannels => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.InAllChannels");
        public static string InCurrentChannel => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.InCurrentChannel");
        public static string InCustomChannels => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.InCustomChannels");
        public static string LimitRunByTime => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.LimitRunByTime");
        public static string MoveDown => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.MoveDown");
        public static string MoveUp => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.MoveUp");
        public static string NoValue => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.NoValue");
        public static string OnlyChannelsAttachedToThisServerHelpNoteText => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.OnlyChannelsAttachedToThisServerHelpNoteText");
        public static string OnlyChannelsAttachedToThisServerHelpNoteTitle => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.OnlyChannelsAttachedToThisServerHelpNoteTitle");
        public static string RunInChannels => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.RunInChannels");
        public static string RunInterval => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.RunInterval");
        public static string RunIntervalSeconds => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.RunIntervalSeconds");
        public static string RunLimitationBySchedule => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.RunLimitationBySchedule");
        public static string RunLimits => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.RunLimits");
        public static string SpecialSettings => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.SpecialSettings");
        public static string Value => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.Value");
        public static string YesValue => LocalizationManager.Instance.Translate("Configurator.ScenarioControl.YesValue");
    }
}
