/*
 * Read-only search options: whether users and groups are searched, plus name and description
 * filters.
 */
namespace Configurator.TabPermissions.ActiveDirectory.Search
{
    public interface ISearchObjectParams
    {
        bool SearchUsers { get; }
        bool SearchGroups { get; }
        string NameFilter { get; }
        string DescriptionFilter { get; }
    }
}
