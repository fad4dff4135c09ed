using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using GUISDK.Helpers;

namespace Gardalor.Primitives
{
    /// <summary>A day of the week that a report's settings take in (IsSelected) or leave out.</summary>
    public class SelectableObjectDayOfWeek : BaseViewModel
    {
        public SelectableObjectDayOfWeek(DayOfWeek day, bool isSelected)
        {
            Day = day;
            IsSelected = isSelected;
        }

        public DayOfWeek Day { get; }

        public bool IsSelected
        {
            get { return NotifyPropertyGet(() => IsSelected); }
            set { NotifyPropertySet(() => IsSelected, value); }
        }

        /// <summary>The day's short name in the user's culture.</summary>
        public string Name
        {
            get { return CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(Day); }
        }

        /// <summary>The seven days from Monday, all taken in.</summary>
        public static SelectableObjectDayOfWeekItems DefaultDaysOfWeekCombo
        {
            get
            {
                var days = new SelectableObjectDayOfWeekItems();
                foreach (var day in new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday,
                             DayOfWeek.Saturday, DayOfWeek.Sunday })
                    days.Add(new SelectableObjectDayOfWeek(day, true));
                return days;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The days of a report's settings (a combo of check boxes); as text, the days taken in.</summary>
    public class SelectableObjectDayOfWeekItems : ObservableCollection<SelectableObjectDayOfWeek>
    {
        public override string ToString()
        {
            return string.Join(", ", this.Where(d => d.IsSelected).Select(d => d.Name));
        }
    }

    /// <summary>The values of the reports' settings.</summary>
    public static class ReportSettingsHelper
    {
        /// <summary>The times of a day each half hour, "00:00" … "23:30", then "23:59" (the day's end).</summary>
        public static List<string> _30minsTime()
        {
            var times = Enumerable.Range(0, 48).Select(i => string.Format("{0:00}:{1:00}", i / 2, i % 2 * 30)).ToList();
            times.Add("23:59");
            return times;
        }

        /// <summary>The days that the settings leave out (as the days' numbers), which the archive's query excludes; none for null.</summary>
        public static List<object> ToArray(SelectableObjectDayOfWeekItems days)
        {
            return days == null ? new List<object>() : days.Where(d => !d.IsSelected).Select(d => (object)(int)d.Day).ToList();
        }
    }
}
