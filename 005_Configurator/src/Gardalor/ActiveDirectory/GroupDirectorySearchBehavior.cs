/*
 * Group variant of the search behavior. It limits the filter to group objects and loads only the
 * common attributes. Each result becomes a found-group entry built from its name and description
 * attributes, in the current domain.
 */
using System.DirectoryServices;
using Configurator.TabPermissions.ActiveDirectory.Search;

namespace Gardalor.ActiveDirectory
{
	class GroupDirectorySearchBehavior : DirectorySearchBehavior
	{
		private static readonly string[] FieldNamesS = new string[0];

		private const string SearchGroupFilterExpression = "(objectClass=group)";

		public GroupDirectorySearchBehavior(DirectoryEntry entry, ISearchObjectParams searchParams)
			: base(entry, searchParams)
		{
		}

		protected override System.Collections.Generic.IEnumerable<string> FieldNames
		{
			get { return FieldNamesS; }
		}

		protected override string SearchExpression
		{
			get { return SearchGroupFilterExpression; }
		}

		public override ActiveDirectorySearchObject GetUserFromResult(SearchResult result)
		{
			// Missing attributes come back as empty strings, so a result without a name still
			// yields an entry.
			string foundGroupName = GetPropertyOrDefault(result, NameField);
			string description = GetPropertyOrDefault(result, DescriptionFieldName);
			var group = new ActiveDirectoryGroup(foundGroupName, DomainName);
			var searchObject = new ActiveDirectorySearchFoundGroup(group)
			{
				Description = description
			};

			return searchObject;
		}
	}
}
