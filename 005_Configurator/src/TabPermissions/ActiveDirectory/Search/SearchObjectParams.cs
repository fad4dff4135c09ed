/*
 * Settable search options; a new instance searches both users and groups, and both filters start
 * null.
 */
namespace Configurator.TabPermissions.ActiveDirectory.Search
{
	internal class SearchObjectParams : ISearchObjectParams
	{
		public bool SearchUsers { get; set; }
		public bool SearchGroups { get; set; }
		public string NameFilter { get; set; }
		public string DescriptionFilter { get; set; }

		public SearchObjectParams()
		{
			SearchUsers = true;
			SearchGroups = true;
		}
	}
}
