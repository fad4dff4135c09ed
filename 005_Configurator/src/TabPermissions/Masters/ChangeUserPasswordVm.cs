using System;
using System.Threading.Tasks;
using Configurator.Common;
using Configurator.Utils.Validators;
using GUISDK.GuiEngine;

namespace Configurator.TabPermissions.Masters
{
    /// <summary>
    /// Dialog for entering a new password twice; on OK it checks both entries and passes the new
    /// one on through an event.
    /// </summary>
    [View(typeof(ChangeUserPassword))]
    internal class ChangeUserPasswordVm : ViewModelWithOkCancelOptions
    {
        /// <summary>
        /// Новый пароль в виде открытого текста
        /// </summary>
        public string UserPasswordNoHash
        {
            get { return NotifyPropertyGet(() => UserPasswordNoHash); }
            set { NotifyPropertySet(() => UserPasswordNoHash, value); }
        }

        /// <summary>
        /// Подтверждение пароля в качестве открытого текста.
        /// </summary>
        public string UserPasswordConfirmNoHash
        {
            get { return NotifyPropertyGet(() => UserPasswordConfirmNoHash); }
            set { NotifyPropertySet(() => UserPasswordConfirmNoHash, value); }
        }

        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IPasswordValidator _passwordValidator;

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="userInteractiveService">сервис для вывода сообщений об ошибках</param>
        /// <param name="passwordValidator">сервис для проверки введенного пароля</param>
        public ChangeUserPasswordVm(IUserInteractiveService userInteractiveService, IPasswordValidator passwordValidator, string title)
            : base(title)
        {
            _userInteractiveService = userInteractiveService;
            _passwordValidator = passwordValidator;
        }

        /// <summary>
        /// Происходит при вводе нового пароля пользователя.
        /// </summary>
        public event Action<string> NewPasswordNoHash;

        /// <summary>
        /// Действия при нажатии кнопки "ОК"
        /// </summary>
        protected override Task<bool> TryProcessOkAsync()
        {
            // On failure the message is shown and false is returned, which keeps the dialog open
            // so the user can correct the entries.
            if (!_passwordValidator.CheckPasswordsCorrectness(UserPasswordNoHash, UserPasswordConfirmNoHash))
            {
                _userInteractiveService.ShowInfo(Localization.Strings.Configurator.PermissionsEditor.PasswordAreNotEquals);
                return Task.FromResult(false);
            }

            // The confirmation value is sent; this is the same password, since the validator has
            // just accepted the pair.
            NewPasswordNoHash?.Invoke(UserPasswordConfirmNoHash);
            return Task.FromResult(true);
        }
    }
}
