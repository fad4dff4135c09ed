using System.Collections.Generic;

internal interface IRecordCatalog
    {
        /// <summary>
        /// Entries are keyed by ArchiveKey, but they can also be looked up by media description.
        /// </summary>
        void RegisterEntry(ArchiveKey p0, ArchiveEntry p1); // Метод установки (без возвращения результата)
        bool TryGetEntry(MediaDescription p0, out ArchiveEntry p1); // Метод получения (возвращается результат)
        bool TryGetEntry(ArchiveKey p0, out ArchiveEntry p1); // Метод получения (возвращается результат)
        List<EntryInfo> GetEntries(MediaDescription p0);
        StoreState GetState();
        void SetState(StoreState p0);
    }
