namespace Localization.Strings.Configurator
{
    /// <summary>
    /// Generated accessors for the "Configurator.BotService" strings: each key is the class path and the property
    /// name, looked up on every read.
    /// </summary>
    public static class BotService
    {
        public static string Account => LocalizationManager.Instance.Translate("Configurator.BotService.Account");
        public static string AddBotUserEmailInfo => LocalizationManager.Instance.Translate("Configurator.BotService.AddBotUserEmailInfo");
        public static string AddingUser => LocalizationManager.Instance.Translate("Configurator.BotService.AddingUser");
        public static string Authorization => LocalizationManager.Instance.Translate("Configurator.BotService.Authorization");
        public static string AuthorizeWindowHeader => LocalizationManager.Instance.Translate("Configurator.BotService.AuthorizeWindowHeader");
        public static string ChangePassword => LocalizationManager.Instance.Translate("Configurator.BotService.ChangePassword");
        public static string ChangeUserData => LocalizationManager.Instance.Translate("Configurator.BotService.ChangeUserData");
        public static string CheckConfirmationCode => LocalizationManager.Instance.Translate("Configurator.BotService.CheckConfirmationCode");
        public static string CommonSettings => LocalizationManager.Instance.Translate("Configurator.BotService.CommonSettings");
        public static string CompanyAlias => LocalizationManager.Instance.Translate("Configurator.BotService.CompanyAlias");
        public static string CreateConfirmationCode => LocalizationManager.Instance.Translate("Configurator.BotService.CreateConfirmationCode");
        public static string Delete => LocalizationManager.Instance.Translate("Configurator.BotService.Delete");
        public static string DeleteUser => LocalizationManager.Instance.Translate("Configurator.BotService.DeleteUser");
        public static string Edit => LocalizationManager.Instance.Translate("Configurator.BotService.Edit");
        public static string EmptyConfirmationCode => LocalizationManager.Instance.Translate("Configurator.BotService.EmptyConfirmationCode");
        public static string IncorrectCredentials => LocalizationManager.Instance.Translate("Configurator.BotService.IncorrectCredentials");
        public static string IncorrectEmail => LocalizationManager.Instance.Translate("Configurator.BotService.IncorrectEmail");
        public static string LicenceExpirationDate => LocalizationManager.Instance.Translate("Configurator.BotService.LicenceExpirationDate");
        public static string MaxUsersCount => LocalizationManager.Instance.Translate("Configurator.BotService.MaxUsersCount");
        public static string Name => LocalizationManager.Instance.Translate("Configurator.BotService.Name");
        public static string NotInvitedUserMessage => LocalizationManager.Instance.Translate("Configurator.BotService.NotInvitedUserMessage");
        public static string NotInvitedUsersMessage => LocalizationManager.Instance.Translate("Configurator.BotService.NotInvitedUsersMessage");
        public static string NotRegisteredUsersLicenseForbiddenMessage => LocalizationManager.Instance.Translate("Configurator.BotService.NotRegisteredUsersLicenseForbiddenMessage");
        public static string NotRegisteredUsersMessage => LocalizationManager.Instance.Translate("Configurator.BotService.NotRegisteredUsersMessage");
        public static string RegisterWindowHeader => LocalizationManager.Instance.Translate("Configurator.BotService.RegisterWindowHeader");
        public static string RegistredUsersCount => LocalizationManager.Instance.Translate("Configurator.BotService.RegistredUsersCount");
        public static string SendInvite => LocalizationManager.Instance.Translate("Configurator.BotService.SendInvite");
        public static string UpdateSubscriptionParamsAndUserList => LocalizationManager.Instance.Translate("Configurator.BotService.UpdateSubscriptionParamsAndUserList");
        public static string UserAdding => LocalizationManager.Instance.Translate("Configurator.BotService.UserAdding");
        public static string UserGroup => LocalizationManager.Instance.Translate("Configurator.BotService.UserGroup");
        public static string UserSuccessfullyInvitedMessage => LocalizationManager.Instance.Translate("Configurator.BotService.UserSuccessfullyInvitedMessage");

        public static class ResponseError
        {
            public static string AccountRegistrationConflict => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.AccountRegistrationConflict");
            public static string AccountRegistrationNotModified => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.AccountRegistrationNotModified");
            public static string AuthorizationFailed => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.AuthorizationFailed");
            public static string BadRequestMessage => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.BadRequestMessage");
            public static string ChangePasswordNotModified => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.ChangePasswordNotModified");
            public static string ConditionFailedMessage => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.ConditionFailedMessage");
            public static string ConnectionError => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.ConnectionError");
            public static string CreateConfirmationLoginBadRequest => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.CreateConfirmationLoginBadRequest");
            public static string DataConflictMessage => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.DataConflictMessage");
            public static string DataForbiddenMessage => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.DataForbiddenMessage");
            public static string DataNotModifiedMessege => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.DataNotModifiedMessege");
            public static string DeleteUserNotFound => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.DeleteUserNotFound");
            public static string IncorrectCredentials => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.IncorrectCredentials");
            public static string LicenceParametersForbidden => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.LicenceParametersForbidden");
            public static string ResourceNotFoundMessege => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.ResourceNotFoundMessege");
            public static string SendInviteForbidden => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.SendInviteForbidden");
            public static string SendInviteNotFound => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.SendInviteNotFound");
            public static string SendInviteServerError => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.SendInviteServerError");
            public static string ServerError => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.ServerError");
            public static string UnknownError => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.UnknownError");
            public static string UpdateUserNotFound => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.UpdateUserNotFound");
            public static string UpdateUserNotModified => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.UpdateUserNotModified");
            public static string ValidateConfirmationCodeBadRequest => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.ValidateConfirmationCodeBadRequest");
            public static string ValidateConfirmationCodeConditionsFailed => LocalizationManager.Instance.Translate("Configurator.BotService.ResponseError.ValidateConfirmationCodeConditionsFailed");
        }
    }
}
