using Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Gardalor.Events
{
    /// <summary>
    /// Reflection helpers that turn enum members into translated text paired with the member's int
    /// value.
    /// </summary>
    public static class EnumDescriptionUtils
    {
        /// <summary>
        /// Метод, возвращающий список EnumDescriptionWithIntValue, по типу описанного в нем enum (его имя должно иметь суффикс "Enum")
        /// </summary>
        /// <param name="enumType">Тип enum</param>
        /// <param name="manager">Менеджер, предоставляющий локализованные описания в enum-е</param>
        /// <returns></returns>
        public static List<EnumDescriptionWithIntValue> GetEnumDescriptionsListFromType(Type enumType, ILocalizationManager manager)
        {
            // Enum.GetValues throws when enumType is not an enum.
            Array enumsArray = Enum.GetValues(enumType);
            var retVal = new List<EnumDescriptionWithIntValue>();
            foreach (var value in enumsArray)
            {
                // This check is the same on every pass and does not depend on the loop value.
                if (enumType.BaseType == typeof(Enum))
                {
                    // Looks up the field by member name; when several members share one value, the
                    // name found is the one ToString returns.
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    object[] attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    // Members without a Description attribute are left out, so the list can be
                    // shorter than the enum.
                    if (attributes.Length > 0)
                    {
                        string descrFromAttribute = ((DescriptionAttribute)attributes[0]).Description;
                        string descr = manager.Translate(descrFromAttribute);
                        // The cast to int assumes the enum's underlying type is int; other
                        // underlying types throw InvalidCastException.
                        var enumDescr = new EnumDescriptionWithIntValue { Description = descr, IntValue = (int)fi.GetRawConstantValue() };
                        retVal.Add(enumDescr);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        ///  Метод, возвращающий EnumDescriptionWithIntValue, по введеному типу enum-а (заканчивающегося на Enum) и значению,
        ///  которое нужно найти. Если нужное значение не найдено, возвращается EnumDescriptionWithIntValue со значением 0
        /// и пустой строкой Description.
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="intVal"></param>
        /// <param name="manager"></param>
        /// <returns></returns>

        public static EnumDescriptionWithIntValue GetEnumDescriptionFromIntValue(Type enumType, int intVal, ILocalizationManager manager)
        {
            // Returns the first member whose value matches intVal.
            Array enumsArray = Enum.GetValues(enumType);

            foreach (var value in enumsArray)
            {
                if (enumType.BaseType == typeof(Enum))
                {
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    if ((int)fi.GetRawConstantValue() == intVal)
                    {
                        object[] attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        // A matching member with no Description still returns the empty default,
                        // so it cannot be told apart from a missing value.
                        if (attributes.Length > 0)
                        {
                            string descrFromAttribute = ((DescriptionAttribute)attributes[0]).Description;
                            string descr = manager.Translate(descrFromAttribute);
                            var enumDescr = new EnumDescriptionWithIntValue
                            {
                                Description = descr,
                                IntValue = (int)fi.GetRawConstantValue()
                            };
                            return enumDescr;
                        }
                        else
                        {
                            return new EnumDescriptionWithIntValue();
                        }
                    }
                }
            }

            // When nothing matches, the result is IntValue 0 with an empty Description, and 0 may
            // itself be a real member.
            return new EnumDescriptionWithIntValue();
        }
    }

    /// <summary>
    /// Класс-хэлпер, инкапсулирующий в себе текстовое описание enum-значения и соответствующее ему int-поле.
    /// </summary>
    public class EnumDescriptionWithIntValue
    {
        /// <summary>
        /// Starts empty so ToString never returns null for a default instance.
        /// </summary>
        public string Description = string.Empty;
        public int IntValue;

        public override string ToString()
        {
            return Description;
        }
    }
}
