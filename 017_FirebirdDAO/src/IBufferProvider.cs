/// <summary>
/// Supplies ArchiveSegment buffers, either with no argument or for a given file number.
/// </summary>
internal interface IBufferProvider
{
    ArchiveSegment GetBuffer();

    ArchiveSegment GetBuffer( int fileNumber );
}
