/// <summary>
/// Key strings for PTZ and RTSP port names and comments, each equal to its field name.
/// </summary>
public static class PortNames
{
	public const string PtzPortName = "PtzPortName";
	public const string PtzPortComment = "PtzPortComment";
	public const string RtspPortName = "RtspPortName";
	public const string RtspPortComment = "RtspPortComment";
}
