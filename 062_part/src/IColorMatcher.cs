/// <summary>
/// Contract for collecting three-byte colors and testing whether a three-byte color matches.
/// </summary>
public interface IColorMatcher
	{
		void AddColor(byte p0, byte p1, byte p2);

		bool Matches(byte p0, byte p1, byte p2);
	}
