/// <summary>
/// Checks whether a value at a given index is acceptable.
/// </summary>
public interface IValueChecker
{
	bool IsValid(int index, double value);
}
