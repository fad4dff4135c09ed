namespace Localization.Strings.Configurator
{
    /// <summary>
    /// The questions and notes of the configurator's user interaction service ("Configurator.UserInteractiveService" strings).
    /// </summary>
    public static class UserInteractiveService
    {
        public static string DeleteElement => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.DeleteElement");
        public static string RemoveUser => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.RemoveUser");
        public static string RemoveUserGroup => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.RemoveUserGroup");
        public static string RemoveUserGroupWithUsers => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.RemoveUserGroupWithUsers");
        public static string RemoveUserGroupBotUsers => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.RemoveUserGroupBotUsers");
        public static string CloseWithoutSavingConfig => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.CloseWithoutSavingConfig");
        public static string CloseAfterConfigApplyingIsDone => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.CloseAfterConfigApplyingIsDone");
        public static string OpenServerSettingsWithoutSavingFullConfig => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.OpenServerSettingsWithoutSavingFullConfig");
        public static string MakeServerMain => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.MakeServerMain");
        public static string OperationRequiringRestart => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.OperationRequiringRestart");
        public static string UnblockServer => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.UnblockServer");
        public static string DetachServerWhenDetachedServerUnavailable => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.DetachServerWhenDetachedServerUnavailable");
        public static string DetachServerWithUnsavedState => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.DetachServerWithUnsavedState");
        public static string DetachServerWithChannels => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.DetachServerWithChannels");
        public static string DetachChannelFromServer => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.DetachChannelFromServer");
        public static string DetachAllChannelsFromServers => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.DetachAllChannelsFromServers");
        public static string DetachAllReplicationChannelsFromServers => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.DetachAllReplicationChannelsFromServers");
        public static string DistributeCamerasBetweenServersAutomatically => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.DistributeCamerasBetweenServersAutomatically");
        public static string DistributeCamerasBetweenReservedServersAutomatically => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.DistributeCamerasBetweenReservedServersAutomatically");
        public static string TurnOffSyncDeviceArchiveAndMc => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.TurnOffSyncDeviceArchiveAndMc");
        public static string SaveWithSomeUnavaliablePortsForCamera => LocalizationManager.Instance.Translate("Configurator.UserInteractiveService.SaveWithSomeUnavaliablePortsForCamera");
    }
}
