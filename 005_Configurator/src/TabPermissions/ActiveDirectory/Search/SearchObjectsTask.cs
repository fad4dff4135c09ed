/*
 * A task that yields found directory objects from the given function; it is built unstarted and
 * runs only once started.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Configurator.TabPermissions.ActiveDirectory.Search
{
	public class SearchObjectsTask : Task<IEnumerable<ActiveDirectorySearchObject>>
	{
		public SearchObjectsTask(Func<IEnumerable<ActiveDirectorySearchObject>> function) : base(function)
		{
		}
	}
}
