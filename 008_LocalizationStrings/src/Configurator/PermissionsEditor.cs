namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.PermissionsEditor" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class PermissionsEditor
    {
        public static string NewUserDefaultName => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.NewUserDefaultName");
        public static string UserCreatingError => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.UserCreatingError");
        public static string PasswordsMismatch => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.PasswordsMismatch");
        public static string NoUsersSelected => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.NoUsersSelected");
        public static string PasswordApplied => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.PasswordApplied");
        public static string ContextMenuAddUser => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ContextMenuAddUser");
        public static string ContextMenuCopyGroup => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ContextMenuCopyGroup");
        public static string ContextMenuEdit => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ContextMenuEdit");
        public static string ContextMenuRemove => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ContextMenuRemove");
        public static string AllAnalitics => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AllAnalitics");
        public static string AllSecmaps => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AllSecmaps");
        public static string AllServers => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AllServers");
        public static string GroupNameIsAlreadyExist => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.GroupNameIsAlreadyExist");
        public static string GroupNameIsEmpty => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.GroupNameIsEmpty");
        public static string NameContainsInvalidCharacters => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.NameContainsInvalidCharacters");
        public static string ServersStageName => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ServersStageName");
        public static string Ad => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.Ad");
        public static string AddingGroupHeader => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AddingGroupHeader");
        public static string AddingUserHeader => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AddingUserHeader");
        public static string Admin => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.Admin");
        public static string AdminsGroupName => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AdminsGroupName");
        public static string AllGrids => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AllGrids");
        public static string Allgrids => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.Allgrids");
        public static string AllGroups => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AllGroups");
        public static string AllObjectsAndCamerasHeader => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AllObjectsAndCamerasHeader");
        public static string AddAndModify => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AddAndModify");
        public static string AddPassword => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AddPassword");
        public static string AnaliticsStageName => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AnaliticsStageName");
        public static string ChangePasswordAction => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ChangePasswordAction");
        public static string FullAccess => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.FullAccess");
        public static string NoAccess => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.NoAccess");
        public static string ObjectsAndCamerasHeader => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ObjectsAndCamerasHeader");
        public static string OnlyAdd => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.OnlyAdd");
        public static string OnlyModify => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.OnlyModify");
        public static string AllPlans => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AllPlans");
        public static string AllSystemRigths => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AllSystemRigths");
        public static string Archive => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.Archive");
        public static string AttachToGroup => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AttachToGroup");
        public static string CallevelGorizont => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CallevelGorizont");
        public static string Comment => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.Comment");
        public static string EditingUserHeader => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.EditingUserHeader");
        public static string GroupEditingHeader => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.GroupEditingHeader");
        public static string GroupSettings => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.GroupSettings");
        public static string JuniourAdmin => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.JuniourAdmin");
        public static string NameAndRole => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.NameAndRole");
        public static string Operator => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.Operator");
        public static string PasswordAreNotEquals => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.PasswordAreNotEquals");
        public static string PasswordEmptyError => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.PasswordEmptyError");
        public static string PlansStageName => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.PlansStageName");
        public static string Profiles => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.Profiles");
        public static string RigthOnSystemRigth => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.RigthOnSystemRigth");
        public static string Role => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.Role");
        public static string SystemRigths1 => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.SystemRigths1");
        public static string TimeCreation => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.TimeCreation");
        public static string UserName => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.UserName");
        public static string UserType => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.UserType");
        public static string AllUsersInUnifiedLog => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AllUsersInUnifiedLog");
        public static string ArchMarksAccess => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ArchMarksAccess");
        public static string CameraAccessHeader => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CameraAccessHeader");
        public static string CanAccessExpertMode => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanAccessExpertMode");
        public static string CanAccessNewCamera => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanAccessNewCamera");
        public static string CanChangDataFromIntellectualPlugins => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanChangDataFromIntellectualPlugins");
        public static string CanChangeChannelsModeRight => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanChangeChannelsModeRight");
        public static string CanCloseRight => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanCloseRight");
        public static string CanConfigRight => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanConfigRight");
        public static string CanConfigureWorkplace => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanConfigureWorkplace");
        public static string CanConnectToMobileServer => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanConnectToMobileServer");
        public static string CanManageRec => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanManageRec");
        public static string CanPTZRight => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanPTZRight");
        public static string CanReceiveMobilePush => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanReceiveMobilePush");
        public static string CanReceiveSound => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanReceiveSound");
        public static string CanTransmitSound => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanTransmitSound");
        public static string CanUseArchiveExport => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.CanUseArchiveExport");
        public static string ChangePassRight => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ChangePassRight");
        public static string ChatAccess => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ChatAccess");
        public static string ClientAccess => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ClientAccess");
        public static string ConfigureHeader => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ConfigureHeader");
        public static string ExternalAccess => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ExternalAccess");
        public static string OnlyCurrentUserInUnifiedLog => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.OnlyCurrentUserInUnifiedLog");
        public static string OnlyReadingMessages => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.OnlyReadingMessages");
        public static string OnlyWatch => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.OnlyWatch");
        public static string PlanAccess => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.PlanAccess");
        public static string ReadAndWriteAccess => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ReadAndWriteAccess");
        public static string ReportAccess => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.ReportAccess");
        public static string SearchAccess => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.SearchAccess");
        public static string UnifiedLogAccess => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.UnifiedLogAccess");
        public static string UnifiedLogAccessRight => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.UnifiedLogAccessRight");
        public static string WatchAndConfigure => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.WatchAndConfigure");
    }
}
