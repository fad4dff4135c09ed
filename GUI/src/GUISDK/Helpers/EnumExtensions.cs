using System;
using System.ComponentModel;
using Localization;

namespace GUISDK.Helpers
{
    /// <summary>
    /// Enum values as the user reads them. (In the GUI assembly: the strings are Localization's, which GUISDK sits below.)
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>The translation of the value's [Description] key; the value's name when it has none.</summary>
        public static string GetLocalizedDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description == null ? value.ToString() : LocalizationManager.Instance.Translate(description.Description);
        }

        /// <summary>The value's [Description] text as it is written (an icon or key name); the value's name when it has none.</summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description == null ? value.ToString() : description.Description;
        }
    }
}
