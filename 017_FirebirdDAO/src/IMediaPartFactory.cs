/// <summary>
/// Creates an archive frame reader part from a frame request.
/// </summary>
interface IMediaPartFactory{
    ArchiveFrameReader CreatePart (FrameRequest request);
}
