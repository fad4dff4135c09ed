/// <summary>
/// Turns a frame query into a frame result.
/// </summary>
internal interface IMediaDescriptionConverter
{
    FrameResult Convert(FrameQuery query);
}
