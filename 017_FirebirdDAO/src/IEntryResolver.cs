/// <summary>
/// Resolves an ArchiveKey into the EntryInfo for its entry.
/// </summary>
internal interface IEntryResolver
    { // Метод
        EntryInfo ResolveEntry(ArchiveKey p0);
    }
