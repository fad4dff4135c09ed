/*
 * Gives access to the archive mark category list in the shared config and edits that list in
 * place. The constructor fills in the default categories when the config has no list, so the other
 * members can assume ArchiveMarkCategories is not null.
 */
using System;
using System.Linq;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Serialization;

namespace Configurator.TabServers.ArchiveMarks
{
    internal class ConfigArchiveMarksProvider : IConfigArchiveMarksProvider
    {
        private readonly CommonConfig _commonConfig;

        public ConfigArchiveMarksProvider(CommonConfig commonConfig)
        {
            _commonConfig = commonConfig;

            // Defaults are added only when the list is null; an existing empty list is kept as it
            // is.
            if (ArchiveMarkCategories != null)
                return;

            var defaultCategories = DefaultArchiveMarkCategories.GetDefaultCategories();
            _commonConfig.ArchiveMarkCategories = new SerializableList<ArchiveMarkCategory>(defaultCategories);
        }

        public SerializableList<ArchiveMarkCategory> ArchiveMarkCategories => _commonConfig.ArchiveMarkCategories;

        public void AddArchiveMark(ArchiveMarkCategory mark)
        {
            ArchiveMarkCategories.Add(mark);
        }

        /// <summary>
        /// An Id that is not found is ignored.
        /// </summary>
        public void RemoveArchiveMark(Guid archiveMarkCategoryId)
        {
            var mark = ArchiveMarkCategories.FirstOrDefault(category => category.Id == archiveMarkCategoryId);

            if (mark == null)
                return;

            ArchiveMarkCategories.Remove(mark);
        }

        /// <summary>
        /// Returns null when no category has the given Id.
        /// </summary>
        public ArchiveMarkCategory FindArchiveMark(Guid archiveMarkCategoryId)
        {
            var mark = ArchiveMarkCategories.FirstOrDefault(category => category.Id == archiveMarkCategoryId);

            if (mark == null)
                return null;

            return mark;
        }
    }
}
