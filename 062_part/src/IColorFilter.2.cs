/// <summary>
/// Contract to set one RGB colour and test whether an RGB colour matches.
/// </summary>
public interface IColorFilter
{
	void SetColor(byte red, byte green, byte blue);

	bool MatchesColor(byte red, byte green, byte blue);
}
