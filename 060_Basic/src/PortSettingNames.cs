/// <summary>
/// Constant setting keys that name and comment the PTZ and RTSP ports; each value equals its
/// constant's name.
/// </summary>
public static class PortSettingNames
{
    public const string PtzPortName = "PtzPortName";
    public const string PtzPortComment = "PtzPortComment";
    public const string RtspPortName = "RtspPortName";
    public const string RtspPortComment = "RtspPortComment";
}
