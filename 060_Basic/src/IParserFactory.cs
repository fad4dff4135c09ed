/// <summary>
/// Builds parsers; the constraints require a class with a public parameterless constructor.
/// </summary>
public interface IParserFactory
{
	TParser Create<TParser>(ParserParameters parameters) where TParser : class, IParser, new();
}
