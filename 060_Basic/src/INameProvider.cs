/// <summary>
/// Supplies a name string on request.
/// </summary>
public interface INameProvider
{
	string GetName();
}
