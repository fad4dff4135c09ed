/// <summary>
/// Describes a frame source by id, activity, stream type and two scales; TryRefresh reports success
/// as a bool.
/// </summary>
public interface IFrameSource
{
    System.Guid SourceId { get; }
    bool IsActive { get; }
    StreamTypeInfo StreamType { get; }
    double HorizontalScale { get; }
    double VerticalScale { get; }

    bool TryRefresh();
}
