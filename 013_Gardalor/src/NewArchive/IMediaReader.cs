namespace Gardalor.NewArchive
{
    /// <summary>
    /// Reader of one medium of the archive, as the archive stores hand it out; nothing calls its
    /// members yet, so it has none.
    /// </summary>
    public interface IMediaReader<T>
    {
    }
}
