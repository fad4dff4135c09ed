/*
 * User variant of the search behavior. It limits the filter to person user objects and also loads
 * samaccountname. Each result becomes a found-user entry built from the account name, display name
 * and description, tagged with the current domain.
 */
using System.DirectoryServices;
using Configurator.TabPermissions.ActiveDirectory.Search;

namespace Gardalor.ActiveDirectory
{
	class UserDirectorySearchBehavior : DirectorySearchBehavior
	{
		/// <summary>
		/// objectCategory ограничивает учетные записи пользователь+компьютер только пользователями
		/// </summary>
		private const string SearchPersonUserFilterExpression = "(objectClass=user)"
			+ "(objectCategory=person)";

		/// <summary>
		/// Needed in addition to the common attributes, because the user object is built from the
		/// account name, which the common list does not load.
		/// </summary>
		private static readonly string[] FieldNamesS =
		{
			SmaAccountNameField,
		};

		public UserDirectorySearchBehavior(DirectoryEntry entry, ISearchObjectParams searchParams)
			: base(entry, searchParams)
		{
		}

		protected override System.Collections.Generic.IEnumerable<string> FieldNames
		{
			get { return FieldNamesS; }
		}

		protected override string SearchExpression
		{
			get { return SearchPersonUserFilterExpression; }
		}

		public override ActiveDirectorySearchObject GetUserFromResult(SearchResult result)
		{
			string foundUserName = GetPropertyOrDefault(result, SmaAccountNameField);
			string displayName = GetPropertyOrDefault(result, DisplaynameField);
			string description = GetPropertyOrDefault(result, DescriptionFieldName);

			// The account name, not the display name, goes into the user object; the display name
			// is used only for ListName.
			var user = new ActiveDirectoryUser(foundUserName, DomainName, string.Empty);
			var searchUserFound
				= new ActiveDirectorySearchFoundUser(user, displayName)
				{
					Description = description
				};

			return searchUserFound;
		}
	}
}
