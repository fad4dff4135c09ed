/// <summary>
/// Supplies a display name string for the implementing object.
/// </summary>
public interface IDisplayNameProvider
{
    string GetDisplayName();
}
