/*
 * An archive index of time ranges that carries a timestamp and converts to and from bytes.
 */
using System;
using System.Collections.Generic;

internal interface IArchiveIndex
{
    void SetTimestamp(DateTime timestamp);
    List<ITimeRange> GetRanges();
    void AddRange(ITimeRange range);
    byte[] GetData();
    void SetData(byte[] data);
}
