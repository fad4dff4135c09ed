/*
 * Holds ITimeInterval entries, prunes them by a DateTime, and reads or writes its state as bytes.
 */
using System.Collections.Generic;

internal interface IIntervalJournal
{
    void Prune( System.DateTime dt );

    List<ITimeInterval> GetIntervals();

    void AddInterval( ITimeInterval interval );

    byte[] ReadState();

    void WriteState( byte[] data );
}
