/*
 * Reports servers added, removed or changed between the current and initial configurations,
 * tagging each entry with the Servers category and Hardware stage from the two constants. Servers
 * are matched by id through each config's GetServer. A matched pair counts as changed when
 * AreObjectsTheSame reports a difference. GetModifications sets both configs before the lazy
 * queries run and collects added, removed and changed entries in that order.
 */
using System.Collections.Generic;
using Gardalor.Config;
using System.Linq;
using Gardalor.Util;

namespace Configurator.MainMenu.SettingsChange
{
    internal class ServersModificationsProvider : IModificationsProvider
    {
        /// <summary>
        /// Every server entry takes its stage from this constant, and that stage is the one the
        /// detector marks as modified.
        /// </summary>
        private const ConfigStages ServersStage = ConfigStages.Hardware;
        private const SettingsCategory ServersCategory = SettingsCategory.Servers;

        private CommonConfig _currentConfig;
        private CommonConfig _initialConfig;

        public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
        {
            _currentConfig = currentConfig;
            _initialConfig = initialConfig;

            // These queries are lazy. They run when AddRange enumerates them, after both config
            // fields are set.
            var addedServers = GetAddedServers();
            var addedModifications = GetAddedModifications(addedServers);
            var removedServers = GetRemovedServers();
            var removedModifications = GetRemovedModifications(removedServers);
            var changedServers = GetChangedServers();
            var changedModifications = GetChangedModifications(changedServers);

            var result = new List<ModificationInfo>();
            result.AddRange(addedModifications);
            result.AddRange(removedModifications);
            result.AddRange(changedModifications);

            return result;
        }

        private IEnumerable<SecServer> GetAddedServers()
        {
            return _currentConfig.Servers.Where(IsServerNotInInitialConfig);
        }

        private IEnumerable<SecServer> GetRemovedServers()
        {
            return _initialConfig.Servers.Where(IsServerNotInCurrentConfig);
        }

        private IEnumerable<SecServer> GetChangedServers()
        {
            return _currentConfig.Servers.Where(IsServerModified);
        }

        private IEnumerable<ModificationInfo> GetAddedModifications(IEnumerable<SecServer> addedServers)
        {
            return addedServers.Select(server => GetModificationInfo(server, ModificationType.Added));
        }

        private IEnumerable<ModificationInfo> GetRemovedModifications(IEnumerable<SecServer> removedServers)
        {
            return removedServers.Select(server => GetModificationInfo(server, ModificationType.Removed));
        }

        private IEnumerable<ModificationInfo> GetChangedModifications(IEnumerable<SecServer> modifiedServers)
        {
            return modifiedServers.Select(server => GetModificationInfo(server, ModificationType.Changed));
        }

        private bool IsServerNotInInitialConfig(SecServer currentServer)
        {
            // A null lookup defines an added server here and, in the next method, a removed one.
            return _initialConfig.GetServer(currentServer.Id) == null;
        }

        private bool IsServerNotInCurrentConfig(SecServer initialServer)
        {
            return _currentConfig.GetServer(initialServer.Id) == null;
        }

        private bool IsServerModified(SecServer currentServer)
        {
            // New servers are left out of the Changed set, so a new server yields only an Added
            // entry.
            if (IsServerNotInInitialConfig(currentServer))
            {
                return false;
            }

            // Servers are compared with AreObjectsTheSame, while map switchers are compared with
            // AreObjectsEqualViaReflection.
            return !EqualityHelper.AreObjectsTheSame(_initialConfig.GetServer(currentServer.Id), currentServer);
        }

        private static ModificationInfo GetModificationInfo(SecServer server, ModificationType modificationType)
        {
            return new ModificationInfo(ServersCategory, ServersStage, modificationType, server.Id, server.Name);
        }
    }
}
