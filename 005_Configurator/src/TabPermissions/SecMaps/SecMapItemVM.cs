/*
 * Represents one secmap row in the permissions tree, carrying its SecMap and an icon chosen by the
 * description of the SecMap's grid type. A null SecMap marks the header row, which gets no icon.
 */
using Gardalor.Config;

namespace Configurator.TabPermissions.SecMaps
{
    using System.Windows.Media;
    using GUISDK.Helpers;

    internal class SecMapItemVm : CheckableItemWithHeader
    {
        public SecMap SecMap { get; }

        public PathGeometry Icon
        {
            get => NotifyPropertyGet(() => Icon);
            private set => NotifyPropertySet(() => Icon, value);
        }

        public SecMapItemVm(bool isReadOnly, bool isEnabled, string text, SecMap secMap)
        {
            IsReadOnly = isReadOnly;
            IsEnabled = isEnabled;
            TextDescription = text;
            SecMap = secMap;
            IsHeader = false;

            if (secMap == null)
            {
                // Заголовок
                return;
            }

            var svgName = "undefiend";
            var gripType = "undefiend";
            // Name and grid type are captured first so the log entry can show them. A failed
            // lookup leaves Icon unset rather than failing the row.
            try
            {
                svgName = SecMap.Name;
                gripType = SecMap.GridType.ToString();
                Icon = GUISDK.Themes.PathIconDictionary.GetTemplateByName(secMap.GridType.GetDescription());
            }
            catch (System.Exception ex)
            {
                ToolsForCheckGUI.LogDebugException(ex, $"Error while loading path icon to secMap = {svgName}; gripType = { gripType}");
            }
        }
    }
}
