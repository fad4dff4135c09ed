/*
 * OK/Cancel view model for editing a recording schedule; it passes its header to the base and
 * carries the schedule view, the initial week intervals and a slot for the resulting intervals.
 */
using System.Windows.Controls;
using Gardalor.Config;
using GUISDK.GuiEngine;

namespace Configurator.TabCameras.TabArchive
{
    [View(typeof(RecordingSchedule))]
    class RecordingScheduleVm : ViewModelWithOkCancelOptions
    {
        public RecordingScheduleVm(string header)
            : base(header)
        {}

        /// <summary>
        /// Представление расписания записи
        /// </summary>
        public RecordingSchedule RecordingScheduleView { get; set; }

        public WeekIntervals InitialWeekIntervals { get; set; }

        public WeekIntervals ResultSheduleWeekIntervals { get; set; }
    }
}
