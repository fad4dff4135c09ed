/// <summary>
/// Turns an ArchiveRequest2 into an ArchiveResponse through a single Handle call.
/// </summary>
internal interface IRecordHandler
{
    ArchiveResponse Handle( ArchiveRequest2 param );
}
