/*
 * Callback type that receives a requested time range and the fragments found in it as start and
 * end pairs.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Archiving
{
    public delegate void AsyncGetFragmentsResult(DateTime startTime, DateTime endTime, List<Tuple<DateTime, DateTime>> fragments);
}
