// Stand-in for the browser plug-in runtime's media-source enumerations, which WPF lacks; only
// the members that the project names.
namespace System.Windows.Media
{
    public enum MediaStreamType
    {
        Audio,
        Video
    }

    public enum MediaStreamAttributeKeys
    {
        CodecPrivateData,
        VideoFourCC,
        Height,
        Width
    }

    public enum MediaSourceAttributesKeys
    {
        CanSeek,
        Duration
    }

    public enum MediaSampleAttributeKeys
    {
    }

    public enum MediaStreamSourceDiagnosticKind
    {
    }
}
