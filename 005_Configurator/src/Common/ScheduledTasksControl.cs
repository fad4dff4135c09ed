using System.Linq;
using System.Windows.Controls;
using Gardalor.Config;

namespace Configurator
{
    /// <summary>
    /// The scheduled tasks list of the older camera and site editors: the channel's tasks, by name and description
    /// (TabAutomation's schedule tab edits them).
    /// </summary>
    internal class ScheduledTasksControl : UserControl
    {
        private readonly ListBox _tasks = new ListBox();
        private SecChannel _channel;

        public ScheduledTasksControl()
        {
            Content = _tasks;
            // In the older camera editor the channel comes as the data context (that editor sets only CommonCfg).
            DataContextChanged += (s, e) => { if (e.NewValue is SecChannel channel) Channel = channel; };
        }

        /// <summary>The config the channel belongs to.</summary>
        public CommonConfig CommonCfg { get; set; }

        /// <summary>The channel whose tasks are listed.</summary>
        public SecChannel Channel
        {
            get { return _channel; }
            set
            {
                _channel = value;
                _tasks.ItemsSource = value?.SheduledTasksList
                    .Select(t => string.IsNullOrEmpty(t.TaskDescription) ? t.TaskName : t.TaskName + " — " + t.TaskDescription)
                    .ToList();
            }
        }
    }
}
