/*
 * Contract for holding archive mark categories in a serializable list, adding them, and finding or
 * removing one by its Guid id.
 */
using Gardalor.Archiving;
using Gardalor.Serialization;
using System;

namespace Configurator.TabServers.ArchiveMarks
{
    interface IConfigArchiveMarksProvider
    {
        SerializableList<ArchiveMarkCategory> ArchiveMarkCategories { get; }

        void AddArchiveMark(ArchiveMarkCategory mark);
        void RemoveArchiveMark(Guid archiveMarkCategoryId);
        ArchiveMarkCategory FindArchiveMark(Guid archiveMarkCategoryId);
    }
}
