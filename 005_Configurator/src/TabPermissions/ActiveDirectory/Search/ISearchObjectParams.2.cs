/*
 * Read-only search parameters: which object kinds to find, plus two text filters.
 */
namespace Configurator.TabPermissions.ActiveDirectory.Search
{
	public interface ISearchObjectParams
	{
		bool SearchUsers { get;  }
		bool SearchGroups { get;  }
		string NameFilter { get;  }
		string DescriptionFilter { get;  }
	}
}
