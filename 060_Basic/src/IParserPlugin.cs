/*
 * Parser plugin that exposes its parser type and accepts initialization parameters.
 */
using Basic.Parsing.TransportLevel;

public interface IParserPlugin
{
    ParserType ParserType { get; }
    void InitializeParameters(ParserParameters parserParameters);
}
