/*
 * Parser that reports its ParserType and takes its parameters through InitializeParameters.
 */
using Basic.Parsing.TransportLevel;
public interface IParser
{
	ParserType Kind
	{
		get;
	}
	void InitializeParameters(ParserParameters parserParameters);
}
