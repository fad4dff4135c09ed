/*
 * Holds the servers stage of the permissions editor. For one user group it lists every configured
 * server as a checkable row, checked where the config already links that group to the server, and
 * writes the choices back. FillServersList must be called with a group before Reinitialize or
 * SaveChanges, because both use the stored group.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor.Config;
using GUISDK.Helpers;
using Localization.Strings.Configurator;

namespace Configurator.TabPermissions.Servers
{
    // The tab's view PermissionsEditor (this namespace) would shadow the strings class.
    using PermissionsEditor = Localization.Strings.Configurator.PermissionsEditor;

    internal class ServersStageVm : BaseViewModel, IStage
    {
        public ObservableCollection<ServerItemVm> ServersVm
        {
            get => NotifyPropertyGet(() => ServersVm);
            private set => NotifyPropertySet(() => ServersVm, value);
        }

        public bool IsReadOnly
        {
            get => NotifyPropertyGet(() => IsReadOnly);
            private set => NotifyPropertySet(() => IsReadOnly, value);
        }

        public string Name
        {
            get => PermissionsEditor.ServersStageName;
            
        }

        public bool IsStageChecked
        {
            get => NotifyPropertyGet(() => IsStageChecked);
            set => NotifyPropertySet(() => IsStageChecked, value);
        }

        public ServersStageVm(bool isReadOnly, CommonConfig config)
        {
            _config = config;
            ServersVm = new ObservableCollection<ServerItemVm>();

            IsReadOnly = isReadOnly;
        }

        private UserGroup _selectedGroup;
        private readonly CommonConfig _config;

        public void FillServersList(UserGroup selectedGroup)
        {
            // A null group is ignored, and the previous list and group stay as they were.
            if (selectedGroup == null)
                return;
            _selectedGroup = selectedGroup;
            FillList();
        }

        public void SaveChanges()
        {
            // Admin groups always get every server. Every other group is first cleared and then
            // given only the checked rows, so operator groups end with no servers.
            var allServers = _config.Servers;

            if (_selectedGroup.IsAdmin)
            {
                foreach (var server in allServers)
                {
                    _config.AllowServer(_selectedGroup.Id, server.Id);
                }
                return;
            }

            foreach (var server in allServers)
            {
                _config.ForbidServer(_selectedGroup.Id, server.Id);
            }

            if (_selectedGroup.IsOperator)
            {
                return;
            }

            // True when at least one row is checked, the header included; an empty list gives
            // false.
            _selectedGroup.CanConfigureServers = ServersVm.Count != 0 && ServersVm.Any(server => server.IsChecked == true);
            
            foreach (var serverItemVM in ServersVm)
            {
                // The header is skipped because it carries no Server.
                if (serverItemVM.IsChecked == true && !serverItemVM.IsHeader)
                {
                    _config.AllowServer(_selectedGroup.Id, serverItemVM.Server.Id);
                }
            }
        }

        public void Reinitialize()
        {
            FillList();
        }

        private void FillList()
        {
            ServersVm.Clear();
            
            var allServers = _config.Servers;
            foreach (var server in allServers)
            {
                var header = $"{server.Name} ({server.Ip})";
                var isSelected = _config.UserGroupHasSecServer(_selectedGroup.Id, server.Id);
                var item = new ServerItemVm(IsReadOnly, true, header, server) { IsChecked = isSelected };
                ServersVm.Add(item);
            }

            // Read-only lists get no header, so nothing there can toggle all rows at once.
            if (IsReadOnly)
                return;
            
            // The header is built over ServersVm before it is inserted into it, so it subscribes
            // only to the server rows.
            var headerItem = new HeaderServerItemVm(ServersVm);
            ServersVm.Insert(0, headerItem);
        }
    }
}
