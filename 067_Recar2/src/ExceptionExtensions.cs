/*
 * Exception helpers. One decides which exception types count as critical, for use in catch filters
 * such as the one in SettingUtility.GetSettings. The other flattens an exception and all of its
 * inner exceptions into a single sequence.
 */
using Dalledor.Primitives;
using Recar2.Algorithms;
using Recar2.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Recar2
{
    internal static class ExceptionExtensions
    {
        public static bool IsCritical(this Exception exception) {
#pragma warning disable CS0168 // Переменная объявлена, но ни разу не использована
            // Matching is by type pattern, so subclasses of the listed types also count as
            // critical. Any other exception returns false, and so does null, because null matches
            // no type pattern.
            switch (exception) {
                case NullReferenceException ex: return true;
                case StackOverflowException ex: return true;
                case OutOfMemoryException ex: return true;
                case System.Threading.ThreadAbortException ex: return true;
                case IndexOutOfRangeException ex: return true;
                case AccessViolationException ex: return true;
            }
#pragma warning restore CS0168 // Переменная объявлена, но ни разу не использована

            return false;
        }

        /// <summary>
        /// Yields depth-first: the exception itself, then its InnerException chain. For an
        /// AggregateException every entry of InnerExceptions is expanded recursively and the loop
        /// stops, because its InnerException is already among them. A null argument yields an empty
        /// sequence.
        /// </summary>
        public static IEnumerable<Exception> AsEnumerable(this Exception exception) {
            while (exception != null) {
                yield return exception;

                if (exception is AggregateException ae) {
                    foreach (var ex in ae.InnerExceptions) {
                        foreach (var nested in ex.AsEnumerable()) {
                            yield return nested;
                        }
                    }
                    break;
                } else
                    exception = exception.InnerException;
            }
        }
    }
}
