/*
 * Two-way password check outcome; default(PasswordValidationResult) is Valid.
 */
namespace Configurator.SettingsValidator
{
	internal enum PasswordValidationResult
	{
		Valid,
		Invalid
	}
}
