/*
 * Searches the directory for people: the base runs the user filter, this class lists the account
 * and principal name fields, and each SearchResult becomes a found user with display name and
 * description.
 */
using System.Collections.Generic;
using System.DirectoryServices;
using Gardalor.ActiveDirectory;

namespace Configurator.TabPermissions.ActiveDirectory.Search
{
	internal  class UserDirectorySearchBehavior :  DirectorySearchBehavior
	{
		/// <summary>
		/// Listed through FieldNames; the mapping below reads both names, so the account name can
		/// stand in.
		/// </summary>
		private static readonly string[] FieldNamesS =
		{
			"samaccountname",
			UserPrincipalNameField
		};

		private const string SearchPersonUserFilterExpression = "(objectClass=user)(objectCategory=person)";
		private const string UserPrincipalNameField = "userPrincipalName";

		public UserDirectorySearchBehavior(DirectoryEntry entry, ISearchObjectParams searchParams) : base(entry, searchParams)
		{
		}

		protected override IEnumerable<string> FieldNames => FieldNamesS;
		protected override string SearchExpression => SearchPersonUserFilterExpression;

		public override ActiveDirectorySearchObject GetUserFromResult(SearchResult result)
		{
			// The account name stands in when the principal name is missing.
			string accountName = SearchResultHelper.GetProperty<string>(result, SamAccountNameField, string.Empty);
			// Each property falls back to an empty string when absent, which is the case the
			// IsNullOrEmpty check below catches.
			string principalName = SearchResultHelper.GetProperty<string>(result, UserPrincipalNameField, string.Empty);
			string accountDisplayName = SearchResultHelper.GetProperty<string>(result, DisplaynameField, string.Empty);
			string description = SearchResultHelper.GetProperty<string>(result, DescriptionFieldName, string.Empty);
			// The SID comes from the helper as a string; no field name is passed for it.
			string sid = SearchResultHelper.GetBinaryPropertyAsString(result);
			// The user is identified by principal name with an empty domain; a missing principal
			// name falls back to the account name.
			return new ActiveDirectorySearchFoundUser(new ActiveDirectoryUser(string.IsNullOrEmpty(principalName) ? accountName : principalName, string.Empty, sid), accountDisplayName)
			{
				Description = description
			};
		}
	}
}
