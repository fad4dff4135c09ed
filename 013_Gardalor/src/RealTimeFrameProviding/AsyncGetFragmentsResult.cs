/*
 * Lets a caller abort a fragment query whose callback gets the requested range and start-end
 * pairs.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding
{
    public interface IAsyncGetFragmentsResult
    {
        void Abort();
    }

    public delegate void AsyncGetFragmentsResult(DateTime startTime, DateTime endTime, List<Tuple<DateTime,DateTime>> fragments);
}
