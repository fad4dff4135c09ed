/*
 * Runs several searchers in parallel on the default task scheduler, waits for all of them and
 * joins their results in searcher order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Gardalor.ActiveDirectory
{
	class CompositeDirectorySearch : DirectorySearchBase
	{
		private readonly List<DirectorySearchBase> _searchers;

		public CompositeDirectorySearch(List<DirectorySearchBase> searchers)
		{
			this._searchers = searchers;
		}

		public override IEnumerable<ActiveDirectorySearchObject> LisObjects()
		{
			Task[] searchTasks = new Task[_searchers.Count];

			int index = 0;
			foreach (DirectorySearchBase searcher in _searchers)
			{
				// A separate local, so each task's lambda captures its own searcher.
				DirectorySearchBase searcher1 = searcher;
				var lisUsersTask = new SearchObjectsTask(() => searcher1.LisObjects());

				lisUsersTask.Start(TaskScheduler.Default);

				searchTasks[index] = lisUsersTask;
				index++;
			}

			// Blocks the calling thread until every search has finished; an exception thrown
			// inside any task surfaces here as an AggregateException.
			Task.WaitAll(searchTasks.ToArray());

			var lisCompositeResult = new List<ActiveDirectorySearchObject>();

			// Results are read in array order, not completion order, so the output follows the
			// order of the searcher list.
			foreach (SearchObjectsTask singleTypeSearch in searchTasks.OfType<SearchObjectsTask>())
			{
				foreach (ActiveDirectorySearchObject item in singleTypeSearch.Result)
				{
					lisCompositeResult.Add(item);
				}
			}
			return lisCompositeResult;
		}
	}
}
