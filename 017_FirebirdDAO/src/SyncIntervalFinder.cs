/*
 * Picks the next time range for sync: the gap after the first activity interval. A null list
 * throws, and an empty list yields false.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving.ExternalSync;

internal class SyncIntervalFinder : IItemSelector
{
    public bool TryFindItem(List<ITimeRange> intervalsWhenActivity, DateTime currentTime, double activityTimeInMs, out ITimeRange interval)
    {
        if (intervalsWhenActivity == null)
        {
            throw new ArgumentNullException("itervalsWhenActivity");
        }

        interval = null;
        if (intervalsWhenActivity.Count > 0)
        {
            ITimeRange firstInterval = intervalsWhenActivity[0];
            if (intervalsWhenActivity.Count == 1)
            {
                // Example: one interval ends at 10:00:00 and activityTimeInMs is 60000. At
                // 10:02:01 the range is 10:00:00 to 10:01:01; at 10:01:30 no range is found.
                if (currentTime > firstInterval.EndTime.AddMilliseconds(activityTimeInMs * 2))
                {
                    interval = new SyncInterval(firstInterval.EndTime, currentTime.AddMilliseconds(-activityTimeInMs));
                }
            }
            else
            {
                var secondInterval = intervalsWhenActivity[1]; // считаем, что пользователь может быть неактивен не более в течение единственного инетрвала
                interval = new SyncInterval(firstInterval.EndTime, secondInterval.StartTime);
            }
        }

        return interval != null;
    }
}
