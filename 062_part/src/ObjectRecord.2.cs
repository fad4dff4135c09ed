/// <summary>
/// Ties a serial number and an object index to a region.
/// </summary>
public struct ObjectRecord
{
    public int Serial;

    public int ObjectIndex;

    public Region Region;
}
