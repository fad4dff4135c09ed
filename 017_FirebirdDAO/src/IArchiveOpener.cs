/// <summary>
/// Opens a worker for a recorder, returning native handles and metadata through out parameters.
/// </summary>
internal interface IArchiveOpener
{
	IArchiveWorker OpenArchive(ILinkRecorder recorder, out System.Collections.Generic.List<nint> handles, out FileMeta meta);
}
