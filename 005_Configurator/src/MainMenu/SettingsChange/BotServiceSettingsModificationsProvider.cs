/*
 * Compares three parts of BotServiceSettings between the initial and current config: the
 * integration-disabled flag, the account user name and the proxy settings. One Changed entry is
 * added for each part that differs, so the result holds zero to three entries. Every entry is
 * identical (BotServiceSettings category, ServersBotNotifications stage, empty Guid, null name),
 * so the count shows how many parts changed but not which ones. GetModifications sets the two
 * settings fields before the checks that read them.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.MessengerBotIntegrationDTO;
using Gardalor.Proxy;

namespace Configurator.MainMenu.SettingsChange
{
    class BotServiceSettingsModificationsProvider : IModificationsProvider
    {
        public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
        {
            _initialBotServiceSettings = initialConfig.BotServiceSettings;
            _currentBotServiceSettings = currentConfig.BotServiceSettings;

            var changedFields = new List<ModificationInfo>();

            // The order of these checks fixes the order of entries in the returned list.
            var isDisabled = GetDisabledModification();
            if (isDisabled != null)
            {
                changedFields.Add(isDisabled);
            }

            var isAccountInfoChanged = GetAccoutModification();
            if (isAccountInfoChanged != null)
            {
                changedFields.Add(isAccountInfoChanged);
            }

            var isProxyChanged = GetProxyModification();
            if (isProxyChanged != null)
            {
                changedFields.Add(isProxyChanged);
            }

            return changedFields;
        }

        ModificationInfo GetDisabledModification()
        {
            // Example: the flag going from false to true, or true to false, yields one entry;
            // equal flags yield none.
            if (_initialBotServiceSettings.IsBotServiceIntegrationDisabled 
                == _currentBotServiceSettings.IsBotServiceIntegrationDisabled)
            {
                return null;
            }

            var modificationInfo = GetModificationInfo(ModificationType.Changed);
            return modificationInfo;
        }

        ModificationInfo GetAccoutModification()
        {
            // Only UserName is compared; a change to any other CompanyAccount member yields no
            // entry here.
            var isAccountInfoChanged = _initialBotServiceSettings.CompanyAccount.UserName
                != _currentBotServiceSettings.CompanyAccount.UserName;

            if (!isAccountInfoChanged)
            {
                return null;
            }

            var modificationInfo = GetModificationInfo(ModificationType.Changed);
            return modificationInfo;
        }

        ModificationInfo GetProxyModification()
        {
            ProxySettings initialProxy = _initialBotServiceSettings.ProxySettings;
            ProxySettings currentProxy = _currentBotServiceSettings.ProxySettings;
            // Equality is whatever ProxySettings.Equals decides, called on the initial proxy
            // object.
            var isProxyChanged = !initialProxy.Equals(currentProxy);

            if (!isProxyChanged)
            {
                return null;
            }

            var modificationInfo = GetModificationInfo(ModificationType.Changed);
            return modificationInfo;
        }

        /// <summary>
        /// The entry names no single item: its Id is Guid.Empty and its name is null.
        /// </summary>
        static ModificationInfo GetModificationInfo(ModificationType modificationType)
        {
            var modificationInfo = new ModificationInfo(
                SettingsCategory.BotServiceSettings, 
                ConfigStages.ServersBotNotifications,
                modificationType, 
                Guid.Empty, 
                null);
            return modificationInfo;
        }

        BotServiceSettings _initialBotServiceSettings;
        BotServiceSettings _currentBotServiceSettings;
    }
}
