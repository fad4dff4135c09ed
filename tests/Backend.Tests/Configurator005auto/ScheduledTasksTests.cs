using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using Configurator.TabAutomation.TabSchedule;
using Configurator.TabAutomation.TabSchedule.Schedule;
using Gardalor.Action_;
using Gardalor.Schedule;
using GUISDK;
using Xunit;

namespace Backend.Tests.Configurator005auto
{
    /// <summary>The rows of the channel's scheduled tasks that the automation tab builds from the tasks the wizard made.</summary>
    public class ScheduledTasksTests
    {
        [Fact]
        public void ATasksRowTakesItsScheduleKindAndItsActionsNamesInOrder()
        {
            PluginManager.Instance.RegisterExternalAction(typeof(RingBellAction));
            var task = new ScheduledEveryWeekTask("Night", null) { WeekInterval = 2 };
            task.AddDay(DayOfWeek.Monday);
            task.Actions.Add(new RingBellAction());
            // The server's own actions are known to the client's plug-in host without a plug-in.
            task.Actions.Add(new EnableRecAction());

            var row = new ScheduledTaskVm(task, new ServerActionTypeProvider(), new ObservableCollection<ContextMenuItem>(), true);

            Assert.Equal("Night", row.TaskName);
            // No description: the placeholder text is shown.
            Assert.Equal(Localization.Strings.Configurator.ScheduledTasksControl.NoDescription, row.TaskDescription);
            Assert.IsType<EveryWeekScheduleVm>(row.ScheduleVm);
            Assert.Equal(new[] { "Ring the bell", nameof(EnableRecAction) }, row.Actions.Select(a => a.Name));
            Assert.Equal(new[] { 1, 2 }, row.Actions.Select(a => a.IndexActionInCollection));

            // After an edit the row follows the new task.
            var replacement = new ScheduledByIntervalTask("Every hour", "hourly");
            row.FillProperties(replacement);
            Assert.Equal("hourly", row.TaskDescription);
            Assert.IsType<ByIntervalScheduleVm>(row.ScheduleVm);
            Assert.Empty(row.Actions);
        }

        [Serializable]
        [Guid("1E6D8A0B-95C3-4B1E-8E0F-3A7C2D9B4F21")]
        [ActionGUIName("Ring the bell")]
        public class RingBellAction : ServerAction
        {
            public override string Description
            {
                get { return "Rings the gate's bell"; }
            }
        }
    }
}
