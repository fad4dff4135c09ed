/// <summary>
/// Track count and duration, filled by AvpGetFileInfo through an out parameter.
/// </summary>
public struct MediaFileInfo
{
    public int TrackCount;
    public double Duration;
}
