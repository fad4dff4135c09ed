/*
 * One row of a camera table: a channel's id, name and IP, together with how it is bound, the
 * server name and a FullPath string. Every value is taken once in the constructor, and the setters
 * are private, so a row does not follow later changes to the channel.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabServers.OneServerInfo
{
    internal class TableCamerasItemVm : BaseViewModel
    {
        /// <summary>
        /// Maps each binding type to its localized column text; the strings are read each time a
        /// row is created.
        /// </summary>
        private readonly Dictionary<BindingToServerType, string> _bindingTypeStringMap = new Dictionary<BindingToServerType, string>
            {
                { BindingToServerType.ToRegular, Strings.Configurator.ServersTab.Main },
                { BindingToServerType.ToReservedServer, Strings.Configurator.ServersTab.Reserving },
                { BindingToServerType.ToReplicationServer, Strings.Configurator.ServersTab.Replication },
            };

        public TableCamerasItemVm(SecChannel secChannel, BindingToServerType bindingType, string serverName, string fullPath)
        {
            ChannelId = secChannel.Id;
            Name = secChannel.Name;
            Ip = secChannel.Ip;
            BindingType = bindingType;
            // Only the three mapped binding types are accepted, and any other value makes the
            // dictionary indexer throw KeyNotFoundException. secChannel must not be null, because
            // its members are read directly.
            ServerType = _bindingTypeStringMap[bindingType];
            ServerName = serverName;
            FullPath = fullPath;
        }

        public Guid ChannelId
        {
            get { return NotifyPropertyGet(() => ChannelId); }
            private set { NotifyPropertySet(() => ChannelId, value); }
        }

        public string Name
        {
            get { return NotifyPropertyGet(() => Name); }
            private set { NotifyPropertySet(() => Name, value); }
        }

        public string Ip
        {
            get { return NotifyPropertyGet(() => Ip); }
            private set { NotifyPropertySet(() => Ip, value); }
        }

        public BindingToServerType BindingType
        {
            get { return NotifyPropertyGet(() => BindingType); }
            private set { NotifyPropertySet(() => BindingType, value); }
        }

        public string ServerType
        {
            get { return NotifyPropertyGet(() => ServerType); }
            private set { NotifyPropertySet(() => ServerType, value); }
        }

        public string ServerName
        {
            get { return NotifyPropertyGet(() => ServerName); }
            private set { NotifyPropertySet(() => ServerName, value); }
        }

        public string FullPath
        {
            get { return NotifyPropertyGet(() => FullPath); }
            private set { NotifyPropertySet(() => FullPath, value); }
        }
    }
}
