/// <summary>
/// Attaches FileLinks to an ArchiveFile; IArchiveWriterFactory.LoadStartTimeData takes one as its
/// input.
/// </summary>
internal interface IFileLinkUpdater
{
    void AttachLinks( ArchiveFile file, FileLinks fileLinkses );
}
