/*
 * A combo box item holding a server id and a name with change notification. ToString returns Name,
 * so a combo box that shows the item without a template displays the name.
 */
using System;
using GUISDK.Helpers;

namespace Configurator.TabCameras.TabConnection
{
    internal class SecServerComboboxItem : BaseViewModel
    {
        public Guid ServerId
        {
            get => NotifyPropertyGet(() => ServerId);
            set => NotifyPropertySet(() => ServerId, value);
        }
        public string Name
        {
            get => NotifyPropertyGet(() => Name);
            set => NotifyPropertySet(() => Name, value);
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
