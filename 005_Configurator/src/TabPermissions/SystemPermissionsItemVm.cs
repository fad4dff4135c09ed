/*
 * A non-header checkable entry tied to one user group id, recording whether that group may change
 * permissions and whether it is the current one.
 */
using System;
using System.Linq.Expressions;
using GUISDK.Helpers;

namespace Configurator.TabPermissions
{
	internal class SystemPermissionsItemVm : CheckableItemWithHeader
	{
		public bool AllowedToChangePermissions
		{
			get => NotifyPropertyGet<bool>(() => AllowedToChangePermissions);
			// The setter is private and used only by the constructor, so the flag is fixed for the
			// item's lifetime.
			private set => NotifyPropertySet(() => AllowedToChangePermissions, value);
		}

		public bool IsCurrent
		{
			get => NotifyPropertyGet<bool>(() => IsCurrent);
			private set => NotifyPropertySet(() => IsCurrent, value);
		}

		public Guid GroupId { get; }

		public SystemPermissionsItemVm(string text, bool allowedToChangePermissions, Guid groupId, bool isCurrent)
		{
			GroupId = groupId;
			AllowedToChangePermissions = allowedToChangePermissions;
			TextDescription = text;
			// Always false here, so these items never act as group headers.
			IsHeader = false;
			IsCurrent = isCurrent;
		}
	}
}
