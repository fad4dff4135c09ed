/*
 * Turns an ErrorState into a localized message for a WPF binding. EmptyName, NameAlreadyExist and
 * InvalidCharactersInName each map to a string from the PermissionsEditor strings class, and null
 * or any other state gives an empty string. ConvertBack always returns null, so the binding can
 * only go from state to text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Localization.Strings.Configurator;

namespace Configurator.TabPermissions.Masters
{
    // The tab's view PermissionsEditor (this namespace) would shadow the strings class.
    using PermissionsEditor = Localization.Strings.Configurator.PermissionsEditor;

    class ErrorStateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                switch ((ErrorState) value)
                {
                    case ErrorState.EmptyName:
                        return PermissionsEditor.GroupNameIsEmpty;
                    case ErrorState.NameAlreadyExist:
                        return PermissionsEditor.GroupNameIsAlreadyExist;
                    case ErrorState.InvalidCharactersInName:
                        return PermissionsEditor.NameContainsInvalidCharacters;

                }
            }

            // This also covers ErrorState.None, so the message area shows no text while the name
            // is valid.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
