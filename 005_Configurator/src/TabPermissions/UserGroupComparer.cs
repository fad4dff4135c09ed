/*
 * Orders user groups by name, ignoring case and using the invariant culture. On every comparison
 * it checks whether the feature set is Pro. Outside Pro, admin groups come before non-admins, and
 * the name order applies within each of those two sets.
 */
using System.Collections.Generic;
using Gardalor.Config;

namespace Configurator.TabPermissions
{
	internal class UserGroupComparer : IComparer<UserGroup>
	{
		private readonly DisabledFeaturesInfo _disabledFeaturesInfo;

		public UserGroupComparer(DisabledFeaturesInfo disabledFeaturesInfo)
		{
			_disabledFeaturesInfo = disabledFeaturesInfo;
		}

		public int Compare(UserGroup userGroup, UserGroup userGroup1)
		{
			if (_disabledFeaturesInfo.IsPro())
			{
				return CompareForPro(userGroup, userGroup1);
			}
			return CompareForUltra(userGroup, userGroup1);
		}

		private int CompareForUltra(UserGroup userGroup, UserGroup userGroup1)
		{
			// Example: admin "Zeta" against non-admin "Alpha" returns -1, so Zeta comes first.
			// Under Pro, Alpha would come first.
			if (userGroup.IsAdmin && !userGroup1.IsAdmin)
			{
				return -1;
			}
			if (!userGroup.IsAdmin && userGroup1.IsAdmin)
			{
				return 1;
			}
			return string.Compare(userGroup.Name, userGroup1.Name, System.StringComparison.InvariantCultureIgnoreCase);
		}

		private int CompareForPro(UserGroup userGroup, UserGroup userGroup1)
		{
			return string.Compare(userGroup.Name, userGroup1.Name, System.StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
