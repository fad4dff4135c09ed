using System.Collections.Generic;
using Gardalor.Config;

namespace Configurator.MainMenu.SettingsChange
{
    /// <summary>One kind of settings that the change detector compares between the edited and the initial config.</summary>
    internal interface IModificationsProvider
    {
        /// <summary>What differs in currentConfig from initialConfig.</summary>
        IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig);
    }

    /// <summary>How an item of the config differs from its initial copy.</summary>
    internal enum ModificationType
    {
        Default,
        Added,
        Changed,
        Removed
    }

    /// <summary>The kinds of settings that the change list groups its items by.</summary>
    internal enum SettingsCategory
    {
        Cameras,
        Bindings,
        Servers,
        Users,
        Groups,
        SecMaps,
        SecMapSwitchers,
        Plans,
        Plugins,
        Automation,
        Monitoring,
        ArchiveMarks,
        BotServiceSettings
    }
}
