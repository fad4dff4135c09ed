/*
 * A checkable list row for one grid type, carrying read-only and enabled flags and a display text.
 */
using System;
using System.Windows.Media;
using Gardalor.Config;
using GUISDK.Helpers;
using GUISDK.Themes;

namespace Configurator.TabPermissions.GridTypes
{
    internal class GridTypeItemVm : CheckableItemWithHeader
    {
        public Gardalor.Config.GridTypes GridType { get; }

        public PathGeometry Icon
        {
            get { return NotifyPropertyGet(() => Icon); }
            private set { NotifyPropertySet(() => Icon, value); }
        }

        public GridTypeItemVm(bool isReadOnly, bool isEnabled, string text, Gardalor.Config.GridTypes? gridType)
        {
            IsReadOnly = isReadOnly;
            IsEnabled = isEnabled;
            TextDescription = text;
            IsHeader = false;
            // A null grid type, as the header row passes, leaves GridType at its default value and
            // Icon unset.
            if (gridType == null)
                return;
            GridType = gridType.Value;
            // The enum's description string is also the key used to look up the icon geometry.
            var description = ((Enum) gridType).GetDescription();
            Icon = PathIconDictionary.GetTemplateByName(description);        
        }
    }
}
