/*
 * View model for showing a schedule action. Name comes from the caller, and Description is read
 * from the action once in the constructor, so it stays as read unless set again.
 */
using Gardalor.Action_;
using GUISDK.Helpers;

namespace Configurator.TabAutomation.TabSchedule.Action
{
    internal class ActionVm : BaseViewModel
    {
        public ActionVm(IAction action, string name)
        {
            Name = name;
            Description = action.Description;
        }

        public string Name
        {
            get => NotifyPropertyGet(() => Name);
            set => NotifyPropertySet(() => Name, value);
        }

        public string Description
        {
            get => NotifyPropertyGet(() => Description);
            set => NotifyPropertySet(() => Description, value);
        }

        /// <summary>
        /// Not set in the constructor, so it holds 0 until a caller assigns it.
        /// </summary>
        public int IndexActionInCollection
        {
            get => NotifyPropertyGet(() => IndexActionInCollection);
            set => NotifyPropertySet(() => IndexActionInCollection, value);
        }
    }
}
