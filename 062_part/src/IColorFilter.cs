/// <summary>
/// Contract for setting an RGB color and checking whether another RGB color matches.
/// </summary>
public interface IColorFilter
{
	void SetColor(byte red, byte green, byte blue);
	bool MatchesColor(byte red, byte green, byte blue);
}
