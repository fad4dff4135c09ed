/// <summary>
/// Returns an archive sequence, either without arguments or by an integer index.
/// </summary>
interface IPartCollectionProvider{
    ArchiveSequence GetSequence ();
    ArchiveSequence GetSequence (int index);
}
