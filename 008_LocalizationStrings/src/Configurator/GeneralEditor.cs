namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.GeneralEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class GeneralEditor
    {
        public static string AndOthers => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.AndOthers");
        public static string ActionConditionError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ActionConditionError");
        public static string ChannelRecordingSettingsError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ChannelRecordingSettingsError");
        public static string ChannelsCountLimit => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ChannelsCountLimit");
        public static string ChannelServersSettingsError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ChannelServersSettingsError");
        public static string ChannelsWithEqualAddrsFound => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ChannelsWithEqualAddrsFound");
        public static string ChannelsWithEqualMulticastGroupFound => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ChannelsWithEqualMulticastGroupFound");
        public static string ChannelsWithoutMulticastGroup => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ChannelsWithoutMulticastGroup");
        public static string CheckingConfiguration => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.CheckingConfiguration");
        public static string ConfigWasntAppliedEarly => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ConfigWasntAppliedEarly");
        public static string CrowdCounterNoPerspective => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.CrowdCounterNoPerspective");
        public static string DifferentStreamTypesAnalyzeFacesAndPlates => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.DifferentStreamTypesAnalyzeFacesAndPlates");
        public static string EmptyGroupNameFound => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.EmptyGroupNameFound");
        public static string EmptyObjectsWillRemove => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.EmptyObjectsWillRemove");
        public static string EmptyReplicationServer => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.EmptyReplicationServer");
        public static string EmptyTemplateError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.EmptyTemplateError");
        public static string EmptyTemplateNameFound => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.EmptyTemplateNameFound");
        public static string EmptyTourNameError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.EmptyTourNameError");
        public static string EmptyUsernameFound => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.EmptyUsernameFound");
        public static string ErrorMessageStart => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ErrorMessageStart");
        public static string GroupsDuplicatesFound => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.GroupsDuplicatesFound");
        public static string HeatMapAutoSaveError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.HeatMapAutoSaveError");
        public static string IncorrectConfiguredFacesAndPlates => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.IncorrectConfiguredFacesAndPlates");
        public static string IncorrectConfiguredPlates => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.IncorrectConfiguredPlates");
        public static string IncorrectConfiguredRegistratorChannel => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.IncorrectConfiguredRegistratorChannel");
        public static string IncorrectConfiguredTrackerAndPcnt => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.IncorrectConfiguredTrackerAndPcnt");
        public static string IncorrectGroupName => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.IncorrectGroupName");
        public static string IncorrectTourPresetNum => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.IncorrectTourPresetNum");
        public static string IncorrectTourStayingInterval => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.IncorrectTourStayingInterval");
        public static string IncorrectUsername => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.IncorrectUsername");
        public static string IndexatorAndQueueCounterErrorMessage => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.IndexatorAndQueueCounterErrorMessage");
        public static string LicenceParamsError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.LicenceParamsError");
        public static string LPRObligatorySettingsNotAssigned => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.LPRObligatorySettingsNotAssigned");
        public static string LPRSettingsNotAssigned => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.LPRSettingsNotAssigned");
        public static string NoAltStream => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.NoAltStream");
        public static string NobodyCanChangeConfig => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.NobodyCanChangeConfig");
        public static string NoGroupsFoundError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.NoGroupsFoundError");
        public static string PC3DMLLicense => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.PC3DMLLicense");
        public static string PC3DNVRLicense => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.PC3DNVRLicense");
        public static string PeopleCounterTrackingAndQueueCounterErrorMessage => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.PeopleCounterTrackingAndQueueCounterErrorMessage");
        public static string PeopleCountingUsingDeprecatedSettings => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.PeopleCountingUsingDeprecatedSettings");
        public static string PerspectiveNotSet => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.PerspectiveNotSet");
        public static string PriorityPtzWarning => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.PriorityPtzWarning");
        public static string ReplicationBindingErrors => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ReplicationBindingErrors");
        public static string RotationWarning => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.RotationWarning");
        public static string TrackingAndQueueCounterErrorMessage => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.TrackingAndQueueCounterErrorMessage");
        public static string UnbindedChannelFound => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.UnbindedChannelFound");
        public static string UncofiguredTourFound => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.UncofiguredTourFound");
        public static string UnconfiguredActionError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.UnconfiguredActionError");
        public static string UncorrectChannelName => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.UncorrectChannelName");
        public static string UncorrectConfiguredChannel => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.UncorrectConfiguredChannel");
        public static string UsersDuplicatesFound => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.UsersDuplicatesFound");
        public static string UserWithoutGroupFound => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.UserWithoutGroupFound");
        public static string WarningMessageStart => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.WarningMessageStart");
        public static string WrongAnalyseAltStream => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.WrongAnalyseAltStream");
        public static string WrongAnalyseMainStream => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.WrongAnalyseMainStream");
        public static string ZeroChannelsCount => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ZeroChannelsCount");
        public static string ZeroServersCount => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.ZeroServersCount");
    }
}
