/// <summary>
/// Info filled by AvpGetFileInfo: frame count and duration in milliseconds.
/// </summary>
public struct FileInfo
{
	public int FrameCount;
	public double DurationMs;
}
