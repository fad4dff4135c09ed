/*
 * One user group row in a channel permissions list, holding three tri-state rights: real time,
 * archive and configure. Setting a right to a new value stores it, calls a virtual hook that
 * header rows override to push the value to their children, and then raises RightIsActiveChanged
 * so a header can recompute. Setting the value a right already has does nothing at all, which ends
 * the chain of updates between headers and children.
 */
using System;
using System.Linq.Expressions;
using Gardalor.GUI;
using GUISDK.Helpers;

namespace Configurator.TabPermissions
{
	internal class UserGroupItemVm : BaseViewModel
	{
		/// <summary>
		/// Carries the row whose right changed; header rows subscribe to it on each child.
		/// </summary>
		public event Action<UserGroupItemVm> RightIsActiveChanged;

		/// <summary>
		/// Checked only by the real-time setter; archive and configure changes always raise the
		/// event.
		/// </summary>
		public bool DisableGenerateEvent;

		public bool? RealTimeRightIsActive
		{
			get { return NotifyPropertyGet(() => RealTimeRightIsActive); }
			set
			{
				// The early return for an unchanged value skips both the hook and the event.
				if (RealTimeRightIsActive == value)
					return;
				NotifyPropertySet(() => RealTimeRightIsActive, value);
				// The hook runs before the event, so a header has already pushed its value to its
				// children when listeners are told.
				UpdateRealTimeCheckerChildren(value);
				if (!DisableGenerateEvent)
					RightIsActiveChanged?.Invoke(this);
			}
		}

		public bool? ArchiveRightIsActive
		{
			get { return NotifyPropertyGet(() => ArchiveRightIsActive); }
			set
			{
				if (ArchiveRightIsActive == value)
					return;
				NotifyPropertySet(() => ArchiveRightIsActive, value);
				UpdateArchiveCheckerChildren(value);
				RightIsActiveChanged?.Invoke(this);
			}
		}

		public bool? ConfigureRightIsActive
		{
			get { return NotifyPropertyGet(() => ConfigureRightIsActive); }
			set
			{
				if (ConfigureRightIsActive == value)
					return;
				NotifyPropertySet(() => ConfigureRightIsActive, value);
				UpdateConfigureCheckerChildren(value);
				RightIsActiveChanged?.Invoke(this);
			}
		}

		public bool IsSelected
		{
			get { return NotifyPropertyGet(() => IsSelected); }
			set { NotifyPropertySet(() => IsSelected, value); }
		}

		public bool IsExpanded
		{
			get { return NotifyPropertyGet(() => IsExpanded); }
			set { NotifyPropertySet(() => IsExpanded, value); }
		}

		public string Name
		{
			get { return NotifyPropertyGet(() => Name); }
			private set { NotifyPropertySet(() => Name, value); }
		}

		public bool IsHeader
		{
			get { return NotifyPropertyGet(() => IsHeader); }
			private set { NotifyPropertySet(() => IsHeader, value); }
		}

		public bool IsCurrent
		{
			get { return NotifyPropertyGet(() => IsCurrent); }
			private set { NotifyPropertySet(() => IsCurrent, value); }
		}

		/// <summary>
		/// Used to find the matching config group when saving; header rows use Guid.Empty.
		/// </summary>
		public Guid Id { get; }

		public bool IsConfigureAvailable
		{
			get { return NotifyPropertyGet(() => IsConfigureAvailable); }
			set { NotifyPropertySet(() => IsConfigureAvailable, value); }
		}

		public bool IsConfigureVisible
		{
			get { return NotifyPropertyGet(() => IsConfigureVisible); }
			set { NotifyPropertySet(() => IsConfigureVisible, value);}
		}

		/// <summary>
		/// The checkable adapters read this as IsEnabled, so rows that may not be changed are
		/// skipped when values are counted or pushed.
		/// </summary>
		public bool AllowedToChangePermissions { get; }

		public UserGroupItemVm(string name, Guid id, bool isHeader, bool isCurrent, bool allowedToChangePermissions)
		{
			Name = name;
			Id = id;
			IsHeader = isHeader;
			IsCurrent = isCurrent;
			AllowedToChangePermissions = allowedToChangePermissions;
		}

		/// <summary>
		/// These hooks are empty for ordinary rows; header rows override them.
		/// </summary>
		protected virtual void UpdateRealTimeCheckerChildren(bool? newValue) { }

		protected virtual void UpdateConfigureCheckerChildren(bool? newValue) { }

		protected virtual void UpdateArchiveCheckerChildren(bool? newValue) { }
	}
}
