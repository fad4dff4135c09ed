/*
 * Immutable pairing of a context menu action with the archive mark category view model it targets;
 * both are fixed at construction.
 */
using GUISDK;

namespace Configurator.TabServers.ArchiveMarks
{
    internal class ConfigureArchiveMarkCategory
    {
        public ConfigureArchiveMarkCategory(ContextMenuAction contextMenuAction, ArchiveMarkCategoryVm archiveMarkCategory)
        {
            ContextMenuAction = contextMenuAction;
            ArchiveMarkCategory = archiveMarkCategory;
        }

        public ContextMenuAction ContextMenuAction { get; }
        public ArchiveMarkCategoryVm ArchiveMarkCategory { get; }
    }
}
