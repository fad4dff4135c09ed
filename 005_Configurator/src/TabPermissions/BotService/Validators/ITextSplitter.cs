/*
 * Splits one text into an array of strings.
 */
namespace Configurator.TabPermissions.BotService.Validators
{
	internal interface ITextSplitter
	{
		string[] SplitText(string text);
	}
}
