using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Config
{
    /// <summary>What a slot of a day's schedule is set to.</summary>
    public enum SelectedStatus
    {
        NotSelected,
        Selected,
        /// <summary>Record always.</summary>
        Active,
        /// <summary>Record always, the main (largest) stream only.</summary>
        ActiveOnlyMaxResolution,
        /// <summary>Record on events.</summary>
        Event
    }

    /// <summary>The slots of one day of a schedule: from and to times (on StandartDay) and each slot's status.</summary>
    [Serializable]
    public class DayIntervals
    {
        /// <summary>The date on which the times of all slots are given.</summary>
        public static readonly DateTime StandartDay = new DateTime(2000, 1, 1);

        private List<DateTime> _from = new List<DateTime>();
        private List<DateTime> _to = new List<DateTime>();
        private List<SelectedStatus> _statuses = new List<SelectedStatus>();

        public void AddInterval(DateTime from, DateTime to, SelectedStatus status)
        {
            _from.Add(from);
            _to.Add(to);
            _statuses.Add(status);
        }

        public void SetAllIntervals(List<DateTime> from, List<DateTime> to, List<SelectedStatus> statuses)
        {
            _from = new List<DateTime>(from);
            _to = new List<DateTime>(to);
            _statuses = new List<SelectedStatus>(statuses);
        }

        public List<DateTime> GetAllFrom()
        {
            return new List<DateTime>(_from);
        }

        public List<DateTime> GetAllTo()
        {
            return new List<DateTime>(_to);
        }

        public List<SelectedStatus> GetAllSelectedStatus()
        {
            return new List<SelectedStatus>(_statuses);
        }

        /// <summary>The status of the slot that holds the time of day (NotSelected when none does).</summary>
        public SelectedStatus GetStatus(TimeSpan timeOfDay)
        {
            var time = StandartDay + timeOfDay;
            for (int i = 0; i < _from.Count; i++)
            {
                if (_from[i] <= time && time < _to[i])
                    return _statuses[i];
            }
            return SelectedStatus.NotSelected;
        }
    }

    /// <summary>A week's schedule: seven days (0 is Monday), or one day for all when IsAllDaysOfWeekEqual.</summary>
    [Serializable]
    public class WeekIntervals
    {
        private readonly DayIntervals[] _days = Enumerable.Range(0, 7).Select(i => new DayIntervals()).ToArray();

        public WeekIntervals()
        {
            IsAllDaysOfWeekEqual = true;
        }

        public bool IsAllDaysOfWeekEqual { get; set; }

        public DayIntervals GetDay(int dayIndex)
        {
            return _days[IsAllDaysOfWeekEqual ? 0 : dayIndex];
        }

        public void SetInterval(int dayIndex, DayIntervals day)
        {
            _days[IsAllDaysOfWeekEqual ? 0 : dayIndex] = day;
        }

        /// <summary>Some slot of the week records on events (the archive tab warns when the motion detector is off).</summary>
        public bool AnyIntervalsByDetection
        {
            get { return Enumerable.Range(0, 7).Any(i => GetDay(i).GetAllSelectedStatus().Contains(SelectedStatus.Event)); }
        }
    }
}

namespace Gardalor.Config
{
    /// <summary>What the server found of an archive drive (three generations of names side by side).</summary>
    public enum ArchiveDriveStatus
    {
        Ok,
        Active = Ok,
        Online = Ok,
        /// <summary>The drive's archive configuration files are locked or damaged.</summary>
        ConfigFileNotCorrect,
        ConfFilesBlockedOrCorrupted = ConfigFileNotCorrect,
        FilesBlocked = ConfigFileNotCorrect,
        /// <summary>The drive holds no archive configuration files.</summary>
        ConfigFileNotFound,
        ConfFilesNotExists = ConfigFileNotFound,
        FilesNotExists = ConfigFileNotFound,
        /// <summary>The drive's archive configuration files belong to another drive.</summary>
        ConfigFileNotMatch,
        ConfFilesNotMatch = ConfigFileNotMatch,
        FilesNotMatch = ConfigFileNotMatch,
        /// <summary>The drive is not there.</summary>
        LogicDriveNotExists,
        DriveNotExists = LogicDriveNotExists,
        NotExists = LogicDriveNotExists,
        /// <summary>Another drive has the same id.</summary>
        DublicateDriveId,
        IdDuplicated = DublicateDriveId,
        /// <summary>Another drive has the same name.</summary>
        DublicateDriveName,
        NameDuplicated = DublicateDriveName,
        /// <summary>The drive cannot be written now.</summary>
        Offline
    }
}
