/*
 * Classifies exceptions and flattens an exception chain. IsCritical tests a fixed set of runtime
 * exception types, while AsEnumerable lazily walks inner exceptions and expands every
 * AggregateException into its children.
 */
using System;
using System.Collections.Generic;

namespace Recar2
{
    /// <summary>
    /// Extensions for <see cref="Exception"/>
    /// </summary>
    internal static class ExceptionExtensions
    {
        /// <summary>
        /// Checks for critical exceptions.
        /// </summary>
        /// <param name="exception">The exception to check.</param>
        /// <returns>True if an exception is critical.</returns>
        public static bool IsCritical(this Exception exception)
        {
            // The is checks also match subclasses of these types.
            return exception is NullReferenceException ||
                   exception is StackOverflowException ||
                   exception is OutOfMemoryException ||
                   exception is System.Threading.ThreadAbortException ||
                   exception is IndexOutOfRangeException ||
                   exception is AccessViolationException;
        }

        /// <summary>
        /// Yields depth-first: the exception itself, then its inner chain; a null start gives an
        /// empty sequence.
        /// </summary>
        public static IEnumerable<Exception> AsEnumerable(this Exception exception)
        {
            while (exception != null)
            {
                yield return exception;
                if (exception is AggregateException aggregateException)
                {
                    foreach (var innerException in aggregateException.InnerExceptions)
                    {
                        foreach (var ex in innerException.AsEnumerable())
                        {
                            yield return ex;
                        }
                    }
                    // Stopping here keeps InnerException, which for AggregateException is the
                    // first of InnerExceptions, from being visited a second time.
                    exception = null;
                }
                else
                {
                    exception = exception.InnerException;
                }
            }
        }
    }
}
