/// <summary>
/// Contract for setting a reference RGB color and testing other colors against it.
/// </summary>
public interface IColorMatcher
{
    void SetColor(byte red, byte green, byte blue);

    bool MatchColor(byte red, byte green, byte blue);
}
