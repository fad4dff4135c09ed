/*
 * Returns the current UTC time as a string formatted with the ru-RU culture, so the format does
 * not depend on the server's own culture.
 */
using System;

public class UtcTimeCommandProcessor : ServerSideCommandProcessorBase
{
	private readonly System.Globalization.CultureInfo _culture =
		System.Globalization.CultureInfo.GetCultureInfo("ru-RU");

	public UtcTimeCommandProcessor(Gardalor.Config.ICommonConfigReader commonConfigReader) : base(commonConfigReader)
	{
	}

	protected override object Process(ICommandContext context)
	{
		return DateTime.UtcNow.ToString(_culture);
	}
}
