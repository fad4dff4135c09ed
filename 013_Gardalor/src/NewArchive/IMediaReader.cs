using System;
using System.Collections.Generic;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.NewArchive
{
    /// <summary>
    /// Reader of one medium of a channel in the archive, as the archive stores hand it out for a query of type T:
    /// the recorded fragments, and the frames from a position on in either direction. The archive of the program
    /// (the server's stores) implements it.
    /// </summary>
    public interface IMediaReader<T> : IDisposable
    {
        /// <summary>The recorded fragments near the time (the stretch of archive that it lies in, and those around it).</summary>
        IEnumerable<RecordFragment> FindFragmentsRude(DateTime timeUtc);

        /// <summary>The recorded fragments that meet the interval, oldest first, at most maxCount.</summary>
        IEnumerable<RecordFragment> FindFragments(DateTime fromUtc, DateTime toUtc, int maxCount);

        /// <summary>Puts the read position at the time; false when the medium holds no frame there.</summary>
        bool Seek(DateTime timeUtc, SearchTypes searchType);

        /// <summary>The frame at the read position, which then moves on in the direction; null at the end.</summary>
        FrameRef ReadFrame(bool forward);
    }
}
