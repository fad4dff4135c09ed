/*
 * Bindable row pairing a channel name with a count held as text, used for both the scheduled-task
 * and scenario lists; the count may hold the localized CannotSet text instead of a number.
 */
using GUISDK.Helpers;

namespace Configurator.TabAutomation
{
    internal class CameraTasksInfo : BaseViewModel
    {
        public string ChannelName
        {
            get { return NotifyPropertyGet(() => ChannelName); }
            set { NotifyPropertySet(() => ChannelName, value); }
        }

        public string TasksCount
        {
            get { return NotifyPropertyGet(() => TasksCount); }
            set { NotifyPropertySet(() => TasksCount, value); }
        }
    }
}
