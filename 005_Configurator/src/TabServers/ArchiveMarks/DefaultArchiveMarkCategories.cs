using System.Collections.Generic;
using Gardalor.Archiving;

namespace Configurator.TabServers.ArchiveMarks
{
    /// <summary>The archive mark categories that a configuration starts with.</summary>
    internal static class DefaultArchiveMarkCategories
    {
        public static List<ArchiveMarkCategory> GetDefaultCategories()
        {
            return new List<ArchiveMarkCategory>
            {
                new ArchiveMarkCategory(ArchiveMarkCategory.ImportantMarkId, Localization.Strings.Configurator.ServersTab.ImportantArchiveMark)
            };
        }
    }
}
