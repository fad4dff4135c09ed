/// <summary>
/// Creates a parser plugin of type T, which must have a parameterless constructor, from parser
/// parameters.
/// </summary>
public interface IParserFactory
{
    T CreateParser<T>(ParserParameters parserParameters) where T : class, IParserPlugin, new();
}
