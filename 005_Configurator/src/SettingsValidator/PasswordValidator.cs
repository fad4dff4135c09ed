/*
 * Judges a single password by length and checks that a password matches its confirmation.
 */
using Gardalor;
using Configurator.Utils.Validators;

namespace Configurator.SettingsValidator
{
	internal class PasswordValidator : IPasswordValidator
	{
		public PasswordValidator()
		{
			// With these bounds any non-empty string passes, so the length check only matters if
			// the limits are narrowed.
			this._minLength = 1;
			this._maxLength = int.MaxValue;
		}

		public PasswordValidationResult ValidatePassword(string password)
		{
			PasswordValidationResult result;
			if (string.IsNullOrEmpty(password))
			{
				result = PasswordValidationResult.Invalid;
			}
			else
			{
				int length = password.Length;
				if (length < this._minLength || length > this._maxLength)
				{
					result = PasswordValidationResult.Invalid;
				}
				else
				{
					result = PasswordValidationResult.Valid;
				}
			}
			return result;
		}

		public bool CheckPasswordsCorrectness(string password, string confirmPassword)
		{
			// Both values go through the same hashing helper and the resulting strings are
			// compared, rather than the raw inputs.
			string hashPassword = MD5Helper.MD5HashWithCheckEmpty(password);
			string confirmPasswordHash = MD5Helper.MD5HashWithCheckEmpty(confirmPassword);
			return hashPassword == confirmPasswordHash;
		}

		private readonly int _minLength;

		private readonly int _maxLength;
	}
}
