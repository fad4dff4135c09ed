/*
 * Maps true to Visible and false to Hidden, so a hidden element still keeps its layout space,
 * unlike Collapsed.
 */
using System.Windows;
using GUISDK;

namespace Configurator.ServerUpdate
{
    internal class TrueToVisibilityConverter : ValueConverter<bool, Visibility>
    {
        #region реализация ValueConverter<bool, Visibility>

        protected override Visibility Convert(bool value)
        {
            if (!value)
            {
                return Visibility.Hidden;
            }
            return Visibility.Visible;
        }
        #endregion
    }
}
