/*
 * Searches Active Directory for users, groups or both. CreateDirectorySearch builds one behavior
 * per requested type and wraps each in a SingleTypeDirectorySearch. It returns that searcher
 * directly, or combines two in a CompositeDirectorySearch. Each behavior builds an LDAP filter
 * from its type clause plus optional name and description filters, lists the attributes to load,
 * and maps every SearchResult to a found-user or found-group entry wrapping a Config.User. Search
 * failures are logged and yield an empty list instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using System.Threading.Tasks;
using Configurator.TabPermissions.ActiveDirectory.Search;

namespace Gardalor.ActiveDirectory
{
	/// <summary>
	/// Base for entries in a search result list: ListName is the text shown for the entry, and
	/// GetUser returns the wrapped account object.
	/// </summary>
	public abstract class ActiveDirectorySearchObject
	{
		public string Description { get; set; }
		protected Config.User Object;
		public abstract string ListName { get; }

		protected ActiveDirectorySearchObject(Config.User adObject)
		{
			Object = adObject;
		}

		public Config.User GetUser()
		{
			return Object;
		}
	}

	class ActiveDirectorySearchFoundUser : ActiveDirectorySearchObject
	{
		private readonly string _personName;

		public override string ListName
		{
			// Formats as "<display name> (<Name>)"; an empty display name leaves the text starting
			// with a space.
			get { return string.Format("{0} ({1})", _personName, Object.Name); }
		}

		public ActiveDirectorySearchFoundUser(ActiveDirectoryUser user, string displayName) : base(user)
		{
			_personName = displayName;
		}
	}

	class ActiveDirectorySearchFoundGroup : ActiveDirectorySearchObject
	{
		private readonly ActiveDirectoryGroup _group;

		public override string ListName
		{
			get { return _group.GroupName; }
		}

		public ActiveDirectorySearchFoundGroup(ActiveDirectoryGroup group)
			: base(group)
		{
			_group = group;
		}
	}

	/// <summary>
	/// A named Task subtype, so CompositeDirectorySearch can pick its tasks out with OfType and
	/// read a typed Result.
	/// </summary>
	public class SearchObjectsTask : Task<IEnumerable<ActiveDirectorySearchObject>>
	{
		public SearchObjectsTask(Func<IEnumerable<ActiveDirectorySearchObject>> function)
			: base(function)
		{
		}
	}

	abstract class DirectorySearchBase
	{
		public abstract IEnumerable<ActiveDirectorySearchObject> LisObjects();

		public static DirectorySearchBase CreateDirectorySearch(ISearchObjectParams searchParams,
			DirectoryEntry entry)
		{
			bool userSearch = searchParams.SearchUsers;
			bool groupSearch = searchParams.SearchGroups;

			// At least one type must be requested, or there is nothing to search and
			// ArgumentException is thrown.
			if (!userSearch && !groupSearch)
			{
				throw new ArgumentException("Neither users nor groups search option is specified", "searchParams");
			}

			List<DirectorySearchBase> enabledSearhers = GetEnabledSeacrhers(searchParams, entry);

			// With one type enabled, its searcher is returned as it is; with both, the two run
			// inside a composite.
			if (enabledSearhers.Count == 1)
			{
				return enabledSearhers.First();
			}

			return new CompositeDirectorySearch(enabledSearhers);
		}

		private static List<DirectorySearchBase> GetEnabledSeacrhers(ISearchObjectParams searchParams,
			DirectoryEntry entry)
		{
			List<DirectorySearchBehavior> directorySearchBehaviors = GetEnabledDirectorySearchBehaviors(searchParams,
				entry);

			var searchers = new List<DirectorySearchBase>();

			foreach (DirectorySearchBehavior behavior in directorySearchBehaviors)
			{
				var searcher = new SingleTypeDirectorySearch(behavior);

				searchers.Add(searcher);
			}

			return searchers;
		}

		private static List<DirectorySearchBehavior> GetEnabledDirectorySearchBehaviors(
			ISearchObjectParams searchParams, DirectoryEntry entry)
		{
			var behaviors = new List<DirectorySearchBehavior>();

			// Users are added before groups, so a combined search lists users first.
			if (searchParams.SearchUsers)
			{
				DirectorySearchBehavior behavior = DirectorySearchBehavior.CreateBehavior(true, entry, searchParams);

				behaviors.Add(behavior);
			}

			if (searchParams.SearchGroups)
			{
				DirectorySearchBehavior behavior = DirectorySearchBehavior.CreateBehavior(false, entry, searchParams);

				behaviors.Add(behavior);
			}

			return behaviors;
		}
	}

	class SingleTypeDirectorySearch : DirectorySearchBase
	{
		private readonly DirectorySearchBehavior _directorySearchBehavior;

		public SingleTypeDirectorySearch(DirectorySearchBehavior directorySearchBehavior)
		{
			_directorySearchBehavior = directorySearchBehavior;
		}

		public override IEnumerable<ActiveDirectorySearchObject> LisObjects()
		{
			var searchFoundUsers = new List<ActiveDirectorySearchObject>();

			// The searcher is disposed on every path, including the early returns from the catch
			// blocks.
			using (DirectorySearcher searcher = _directorySearchBehavior.PrepareSearch())
			{
				SearchResultCollection results;
				try
				{
					results = searcher.FindAll();
				}
				catch (System.Runtime.InteropServices.COMException e)
				{
					e.LogComException();
					return searchFoundUsers;
				}
				catch (Exception e)
				{
					e.LogException();
					return searchFoundUsers;
				}

				using (results)
				{
					// Each SearchResult becomes exactly one entry, in the order FindAll returns
					// them.
					foreach (SearchResult res in results.OfType<SearchResult>())
					{
						searchFoundUsers.Add(_directorySearchBehavior.GetUserFromResult(res));
					}
				}
			}

			return searchFoundUsers;
		}
	}

	abstract class DirectorySearchBehavior
	{
		protected const string SmaAccountNameField = "samaccountname";
		protected const string NameField = "name";

		protected const string DescriptionFieldName = "description";
		protected const string DisplaynameField = "displayname";

		/// <summary>
		/// Attributes loaded for both users and groups, added after each subtype's own FieldNames.
		/// </summary>
		private static readonly List<string> CommonSearchFieldNames = new List<string>()
		{
			NameField,
			DescriptionFieldName,
			DisplaynameField,
		};

		protected abstract IEnumerable<string> FieldNames { get; }
		protected abstract string SearchExpression { get; }
		protected readonly string DomainName;

		/// <summary>
		/// {0} is the type clause and {1} the optional extra filters, all ANDed. For example, a
		/// group search with name filter "ad" gives
		/// "(&amp;(objectClass=group)(|(name=*ad*)(samaccountname=*ad*)))".
		/// </summary>
		private const string BaseSearchExpression = "(&{0}{1})";
		private readonly DirectoryEntry _entry;
		private readonly ISearchObjectParams _searchParams;

		protected DirectorySearchBehavior(DirectoryEntry entry, ISearchObjectParams searchParams)
		{
			_entry = entry;
			_searchParams = searchParams;

			DomainName = GetCurDomainName(_entry);
		}

		public static DirectorySearchBehavior CreateBehavior(bool searchUsers, DirectoryEntry entry,
			ISearchObjectParams searchParams)
		{
			if (searchUsers)
			{
				return new UserDirectorySearchBehavior(entry, searchParams);
			}
			else
			{
				return new GroupDirectorySearchBehavior(entry, searchParams);
			}
		}

		public DirectorySearcher PrepareSearch()
		{
			string addFilter = GetAdditionalFilter();

			// With no filters set, addFilter is empty and only the type clause remains inside the
			// AND.
			string finalSearchExpression = string.Format(BaseSearchExpression, SearchExpression, addFilter);

			var searcher = new DirectorySearcher(_entry) { Filter = finalSearchExpression };

			foreach (string fieldName in FieldNames)
			{
				searcher.PropertiesToLoad.Add(fieldName);
			}

			foreach (string fieldName in CommonSearchFieldNames)
			{
				searcher.PropertiesToLoad.Add(fieldName);
			}

			return searcher;
		}

		private string GetAdditionalFilter()
		{
			var addFilter = new System.Text.StringBuilder();

			if (!string.IsNullOrEmpty(_searchParams.NameFilter))
			{
				string nameFilter = GetNameFilter(_searchParams.NameFilter);
				addFilter.Append(nameFilter);
			}

			if (!string.IsNullOrEmpty(_searchParams.DescriptionFilter))
			{
				// Description is matched as a substring; for example, "ops" gives
				// "(description=*ops*)".
				addFilter.Append(string.Format("({0}=*{1}*)", DescriptionFieldName, EscapeFilterValue(_searchParams.DescriptionFilter)));
			}

			return addFilter.ToString();
		}

		internal static string GetNameFilter(string name)
		{
			// Matches the value as a substring of either name or samaccountname, joined with OR.
			return string.Format("(|({0}=*{2}*)({1}=*{2}*))", NameField, SmaAccountNameField, EscapeFilterValue(name));
		}

		private static string EscapeFilterValue(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			// Backslash is replaced first so the backslashes added by the later replacements are
			// not escaped again. For example, "a*(b)" becomes "a\2a\28b\29", the LDAP filter
			// escapes for characters that are special in filters.
			return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
		}

		public abstract ActiveDirectorySearchObject GetUserFromResult(SearchResult result);

		protected static string GetPropertyOrDefault(SearchResult result, string propertyName, string defaultValue = "")
		{
			if (!result.Properties.Contains(propertyName))
			{
				return defaultValue;
			}
			else
			{
				// Only the first value of a multi-valued attribute is used, cast to string.
				return (string)result.Properties[propertyName][0];
			}
		}

		private static string GetCurDomainName(DirectoryEntry entry)
		{
			// Keeps everything after the first dot of the current server's host name, so
			// "dc1.corp.local" gives "corp.local". A name without a dot is kept whole, because
			// IndexOf returns -1 and Substring(0) returns the full string.
			string curServerName = entry.Options.GetCurrentServerName();
			int index = curServerName.IndexOf('.');
			string domainName = curServerName.Substring(index + 1);
			return domainName;
		}
	}
}
