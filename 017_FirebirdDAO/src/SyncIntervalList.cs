/*
 * Keeps an ordered list of SyncInterval records and stores it as XML bytes through GetData and
 * SetData. SetStartTime records activity marks at the end of the list, with _maxGap as tolerance:
 * it either stretches the last interval or appends a new one-point interval. AddItem joins a
 * finished sync range onto the first interval when their ends meet exactly, and this can merge the
 * first two intervals. GetItems exposes the list as ITimeRange values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Gardalor.Archiving.ExternalSync;

internal class SyncIntervalList : ISnapshotStore
{
    readonly List<SyncInterval> _intervals;
    private readonly TimeSpan _maxGap;

    public SyncIntervalList(double maxGapInMs)
    {
        _maxGap = TimeSpan.FromMilliseconds(maxGapInMs);
        _intervals = new List<SyncInterval>();
    }

    /// <summary>
    /// Помечает интервал в историю активности пользователя. Вызывается при неактивности
    /// </summary>
    /// <param name="dTimeToMark"></param>
    public void SetStartTime(DateTime dTimeToMark)
    {
        if (_intervals.Count != 0)
        {
            SyncInterval lastInterval = _intervals.Last(); // выбираем последний интервал
            
            // Example with _maxGap of 5 min and a last interval of 10:00 to 10:10: a mark at 9:50
            // or 10:20 appends a new point interval. A mark at 10:13, or exactly 10:15, stretches
            // the end. A mark at 9:57 or 10:05 changes nothing.
            bool bIsGab = dTimeToMark < lastInterval.Start - _maxGap;
            bool bIsAfter = dTimeToMark > lastInterval.End + _maxGap;

            bool bEnlarge = dTimeToMark > lastInterval.End && dTimeToMark <= lastInterval.End + _maxGap;

            if (bIsGab || bIsAfter)
            {
                // не можем расширить предыдущий интервал, либо он ставится перед другим имеющимся, то создаем новый
                AddInterval(dTimeToMark);
            }
            else if (bEnlarge)
            {
                SetInterval(lastInterval, lastInterval.Start, dTimeToMark);
            }
        }
        else
        {
            AddInterval(dTimeToMark);
        }
    }

    /// <summary>
    /// Возвращает интервалы активносьти
    /// </summary>
    /// <returns></returns>
    public List<ITimeRange> GetItems()
    {
        // Returns a new list, so callers cannot add entries to _intervals or remove them through
        // it.
        return _intervals.ConvertAll<ITimeRange>(x => x);
    }

    /// <summary>
    /// Помечает интервал синхронизации. Если этот интервал соответствует интервалу из истории активности, 
    /// тогда сращивает или укорачивает этот интервал.
    /// </summary>
    /// <param name="intervalWhenSync"></param>
    public void AddItem(ITimeRange intervalWhenSync)
    {
        if (_intervals.Count != 0)
        {
            SyncInterval firstInterval = _intervals.First(); // выбираем первый интервал
            
            // Both tests use exact DateTime equality. A range that only nearly touches the first
            // interval is ignored, and later intervals are never checked.
            bool bIsStart = firstInterval.Start == intervalWhenSync.EndTime;
            bool bIsFinish = firstInterval.End == intervalWhenSync.StartTime;

            if (bIsStart)
            {
                SetInterval(firstInterval, intervalWhenSync.StartTime, firstInterval.End);
            }
            else if (bIsFinish)
            {
                SetInterval(firstInterval, firstInterval.Start, intervalWhenSync.EndTime);

                // If the sync range also ends where the second interval starts, the two intervals
                // and the range are joined: the second interval takes the first one's unchanged
                // start, and the first is removed.
                if (_intervals.Count > 1)
                {
                    SyncInterval secondInterval = _intervals[_intervals.FindIndex(x => x == firstInterval) + 1];
                    if (secondInterval.Start == intervalWhenSync.EndTime)
                    {
                        SetInterval(secondInterval, firstInterval.Start, secondInterval.End);
                        _intervals.Remove(firstInterval);
                    }
                }
            }
        }
    }

    public byte[] GetData()
    {
        // Stays null when serialization fails; the error is logged, not thrown.
        byte[] defaultValue = null;
        try
        {
            using (MemoryStream stream = new MemoryStream())
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<SyncInterval>));
                xmlSerializer.Serialize(stream, _intervals);

                defaultValue = stream.ToArray();
            }
        }
        catch (Exception exc)
        {
            Logger.LogError(exc, "usdhduihsudhsu");
        }

        return defaultValue;
    }

    public void SetData(byte[] data)
    {
        // Null data throws. Malformed XML is only logged, and the current intervals stay as they
        // were.
        if (data == null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        try
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<SyncInterval>));
                var syncIntervals = (List<SyncInterval>)xmlSerializer.Deserialize(stream);

                if (syncIntervals != null)
                {
                    ReplaceIntervals(syncIntervals);
                }
            }
        }
        catch (Exception exc)
        {
            Logger.LogError(exc, "kwddkwkdlwkdlk");
        }
    }

    protected void ReplaceIntervals(List<SyncInterval> intervals)
    {
        if (intervals == null)
        {
            throw new ArgumentNullException(nameof(intervals));
        }

        // Elements are copied into the owned list, so the caller's list is not kept.
        _intervals.Clear();
        _intervals.AddRange(intervals);
    }

    private void AddInterval(DateTime time)
    {
        AddInterval(time, time);
    }

    private void AddInterval(DateTime start, DateTime end)
    {
        _intervals.Add(new SyncInterval(start, end));
    }

    private static void SetInterval(SyncInterval interval, DateTime start, DateTime end)
    {
        interval.Set(start, end);
    }
}
