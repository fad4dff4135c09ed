/*
 * A system-rights tree node that pairs a display name with delegates that read and write one right
 * on a UserGroup. It can be created only through the factories, which make plain checkbox rights,
 * combobox options or inert headers. Children holds the nesting that the tree builders walk.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace Configurator.TabPermissions.SystemTree
{
	internal class SystemRight : GUISDK.TreeViewModelContent
	{
		public readonly Action<bool, UserGroup> SaveRightAction;
		public readonly Func<UserGroup, bool> GetRightValue;
		public string Name { get; }
		public bool IsCombobox { get; protected set; }
		public bool IsHeader { get; protected set; }

		public static SystemRight CreateRight(string name, Action<bool, UserGroup> saveRightAction, Func<UserGroup, bool> getRightValue)
		{
			return new SystemRight(name, saveRightAction, getRightValue)
			{
				IsCombobox = false, 
				IsHeader = false
			};
		}

		/// <summary>
		/// Each option stands for one enum value. Saving true writes that value, and saving false
		/// does nothing. Reading returns true when the group's current value equals it. Example:
		/// with options A and B and a group set to B, only B reads true, and saving true on A
		/// stores A.
		/// </summary>
		public static SystemRight CreateComboboxRightFromEnum<TEnum>(TEnum enumValue, Action<TEnum, UserGroup> saveRightAction, Func<UserGroup, TEnum> getRightValue) where TEnum : struct
		{
			// The struct constraint also allows non-enum value types, so the enum check happens at
			// run time.
			if (!typeof(TEnum).IsEnum)
			{
				throw new ArgumentException($"Type {nameof(TEnum)} given must be an Enum");
			}

			Action<bool, UserGroup> actionForEnumType = (value, userGroup) =>
			{
				if (!value)
				{
					return;
				}
				saveRightAction(enumValue, userGroup);
			};

			Func<UserGroup, bool> funcForEnum = (userGroup) =>
			{
				return getRightValue(userGroup).Equals(enumValue);
			};
			// The option's name is the enum value's localized description.
			return CreateComboboxRight(GUISDK.Helpers.EnumExtensions.GetLocalizedDescription(enumValue as Enum), actionForEnumType, funcForEnum);
		}

		public static SystemRight CreateComboboxRight(string title, Action<bool, UserGroup> accessModeSetter, Func<UserGroup, bool> accessModeGetter)
		{
			return new SystemRight(title, accessModeSetter, accessModeGetter)
			{
				IsCombobox = true,
				IsHeader = false
			};
		}

		public static SystemRight CreateHeaderRight(string name)
		{
			// Headers ignore writes and always read false, so saving a tree leaves nothing changed
			// for them.
			return new SystemRight(name, (b, group) => { }, group => false)
			{
				IsCombobox = false,
				IsHeader = true
			};
		}

		public List<SystemRight> Children = new List<SystemRight>();

		private SystemRight(string name, Action<bool, UserGroup> saveRightAction, Func<UserGroup, bool> getRightValue)
		{
			SaveRightAction = saveRightAction;
			GetRightValue = getRightValue;
			Name = name;
		}
	}
}
