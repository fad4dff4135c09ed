/*
 * Validates one password into a result, and separately checks a password against its confirmation.
 */
using Configurator.SettingsValidator;

namespace Configurator.Utils.Validators
{
    interface IPasswordValidator
    {
        PasswordValidationResult ValidatePassword(string password);
        bool CheckPasswordsCorrectness(string password, string confirmPassword);
    }
}
