/// <summary>
/// Maps one string to another.
/// </summary>
public interface ITextTransformer
{
	string Transform(string text);
}
