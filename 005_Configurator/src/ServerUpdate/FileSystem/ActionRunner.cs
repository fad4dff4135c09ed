using System;
using System.Collections.Generic;

namespace Gardalor.FileSystem
{
    /// <summary>Runs file actions without letting their exceptions out (FileWrapper, DirectoryWrapper).</summary>
    internal static class ActionRunner
    {
        /// <summary>Runs the action; false when it threw.</summary>
        public static bool TryRun(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "File action failed");
                return false;
            }
        }

        /// <summary>Runs the action on every item, also after a failure; returns the exceptions thrown.</summary>
        public static IList<Exception> RunForEach<T>(IEnumerable<T> items, Action<T> action)
        {
            var exceptions = new List<Exception>();
            foreach (var item in items)
            {
                try
                {
                    action(item);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }
            return exceptions;
        }
    }
}
