/*
 * Searches the directory for groups: the DirectorySearchBehavior base runs the group filter, and
 * each SearchResult becomes a found-group object with name, domain, SID and description.
 */
using System.Collections.Generic;
using System.DirectoryServices;
using Gardalor.ActiveDirectory;

namespace Configurator.TabPermissions.ActiveDirectory.Search
{
	internal class GroupDirectorySearchBehavior :  DirectorySearchBehavior
	{
		/// <summary>
		/// Empty, so FieldNames gives the group search no field names of its own.
		/// </summary>
		private static readonly string[] FieldNamesS =
		{
		};

		private const string SearchGroupFilterExpression = "(objectClass=group)";

		public GroupDirectorySearchBehavior(DirectoryEntry entry, ISearchObjectParams searchParams) : base(entry, searchParams)
		{
		}

		protected override IEnumerable<string> FieldNames => FieldNamesS;

		protected override string SearchExpression => SearchGroupFilterExpression;

		public override ActiveDirectorySearchObject GetUserFromResult(SearchResult result)
		{
			// A missing name or description becomes an empty string rather than null.
			string groupName = SearchResultHelper.GetProperty<string>(result, NameField, string.Empty);
			string description = SearchResultHelper.GetProperty<string>(result, DescriptionFieldName, string.Empty);
			string sid = SearchResultHelper.GetBinaryPropertyAsString(result);
			return new ActiveDirectorySearchFoundGroup(new ActiveDirectoryGroup(groupName, DomainName, sid))
			{
				Description = description
			};
		}
	}
}
