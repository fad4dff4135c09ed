/*
 * Extension helpers that wrap enum values in EnumItem objects carrying a localized display name
 * and a description, and unwrap them again. GetItems and GetItem build the wrappers, ToEnum
 * unwraps one, and GetLocalizeString renders one through EnumItem.ToString. The private
 * GetAttribute reads DisplayName and Description attributes from the enum member's field by
 * reflection.
 */
using Dalledor;
using Dalledor.Localization;
using Dalledor.Verify;
using System;
using System.Linq;
using System.Globalization;
using System.ComponentModel;
using System.Reflection;

namespace Recar2.Core
{
	/// <summary>
	/// Содержит расширения управления перечислениями
	/// </summary>
	public static class Enums
	{
		/// <summary>
		/// Конвертирует EnumItem в базовый тип 
		/// </summary>
		/// <typeparam name="T">Тип перечисления</typeparam>
		/// <returns></returns>
		public static T ToEnum<T>(this object item)
			where T : struct, IConvertible
		{
			Argument.IsNotNull(item, nameof(item));

			// Throws InvalidCastException when item is not an EnumItem<T> of exactly this T, for
			// example a bare boxed T.
			return ((EnumItem<T>)item).Value;
		}

		/// <summary>
		/// Возвращает список значений и названий перечисления
		/// </summary>
		/// <typeparam name="T">Тип перечисления</typeparam>
		/// <returns>Список кортежей ItemName, Value</returns>
		public static EnumItem<T>[] GetItems<T>(ILocale locale = null)
		where T : struct, IConvertible
		{
			// The struct, IConvertible constraint also admits types such as int, so the enum check
			// has to happen at run time.
			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException("T must be an enumerated type.");
			}
			return typeof(T).GetEnumValues().Cast<T>().Select(val => new EnumItem<T>(val, locale)).ToArray();
		}

		public static EnumItem<T> GetItem<T>(this T value, ILocale locale = null)
		where T : struct, IConvertible
		{
			return new EnumItem<T>(value, locale);
		}

		public static string GetLocalizeString<T>(this T value, ILocale locale)
		where T : struct, IConvertible
		{
			return value.GetItem(locale).ToString();
		}

		/// <summary>
		/// Получает TAttr у перечисления items
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static TAttr GetAttribute<T, TAttr>(this T value)
			where T : struct, IConvertible
			where TAttr : Attribute
		{
			// Enum.GetName returns null for a value with no named member, such as a combination of
			// flags, and GetField(null) then throws, so value must be a declared member.
			string name = Enum.GetName(typeof(T), value);
			return value.GetType().GetField(name).GetCustomAttribute<TAttr>();
		}

		public class EnumItem<T> : IEquatable<EnumItem<T>>
		where T : struct, IConvertible
		{
			public T Value { get; }
			public string DisplayName { get; }
			public string Description { get; }

			public EnumItem(T value, ILocale locale)
			{
				Value = value;
				DisplayName = value.GetDisplayName().GetValueForLocale(locale);
				if (string.IsNullOrWhiteSpace(DisplayName))
				{
					DisplayName = Enums.GetAttribute<T, DisplayNameAttribute>(Value)?.DisplayName;
				}
				Description = Enums.GetAttribute<T, DescriptionAttribute>(Value)?.Description;
				// Description falls back to DisplayName, so it stays blank only when the attribute
				// and the display name are both blank.
				if (string.IsNullOrWhiteSpace(Description))
				{
					Description = DisplayName;
				}
			}

			public override bool Equals(object obj)
			{
				return (obj is EnumItem<T> other) && Equals(other);
			}

			public bool Equals(EnumItem<T> other)
			{
				// Equality and the hash use Value alone, so items for the same value built with
				// different locales are equal.
				return (other != null) && Value.Equals(other.Value);
			}

			public override int GetHashCode()
			{
				return Value.GetHashCode();
			}

			public override string ToString()
			{
				// When DisplayName is blank, a non-blank Description can only have come from the
				// attribute; with neither, the value's invariant-culture text is shown.
				if (string.IsNullOrWhiteSpace(DisplayName))
				{
					return string.IsNullOrWhiteSpace(Description)
						? Value.ToString(CultureInfo.InvariantCulture)
						: Description;
				}
				else
				{
					return DisplayName;
				}
			}
		}
	}
}
