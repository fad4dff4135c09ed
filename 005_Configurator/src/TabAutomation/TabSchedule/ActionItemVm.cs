/*
 * A bindable list entry for one action. It carries its id, name and description, first/last flags
 * used to show the entry's position in the list, and the IAction it represents.
 */
using System;
using Gardalor.Action_;
using GUISDK.Helpers;

namespace Configurator.TabAutomation.TabSchedule
{
	public class ActionItemVm : BaseViewModel
	{
		public Guid Id
		{
			get
			{
				return NotifyPropertyGet<Guid>(() => Id);
			}
			set
			{
				NotifyPropertySet<Guid>(() => Id, value);
			}
		}

		public string Name
		{
			get
			{
				return NotifyPropertyGet(() => Name);
			}
			set
			{
				NotifyPropertySet(() => Name, value);
			}
		}

		public string Description
		{
			get
			{
				return NotifyPropertyGet(() => Description);
			}
			set
			{
				NotifyPropertySet(() => Description, value);
			}
		}

		/// <summary>
		/// Nothing in this class computes the flags. Whoever fills the list must set them on its
		/// first and last entries.
		/// </summary>
		public bool IsFirstElement
		{
			get
			{
				return NotifyPropertyGet(() => IsFirstElement);
			}
			set
			{
				NotifyPropertySet(() => IsFirstElement, value);
			}
		}

		public bool IsLastElement
		{
			get
			{
				return NotifyPropertyGet(() => IsLastElement);
			}
			set
			{
				NotifyPropertySet(() => IsLastElement, value);
			}
		}

		/// <summary>
		/// A plain auto-property, so replacing the action raises no change notification.
		/// </summary>
		public IAction Action { get; set; }
	}
}
