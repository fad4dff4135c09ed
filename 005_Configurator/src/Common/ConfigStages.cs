namespace Configurator
{
    /// <summary>
    /// The stages (tabs and their pages) of the configurator's editor: the main menu switches between the tab stages
    /// (ChannelsConfiguration, ServersConfiguration, Plans, Permissions, ProfilesGridTours, Automation, NoRights); the
    /// others name the page of a tab that a change belongs to.
    /// </summary>
    public enum ConfigStages
    {
        ChannelsConfiguration,
        ServersConfiguration,
        Plans,
        Permissions,
        ProfilesGridTours,
        Automation,
        NoRights,
        Cameras,
        ChannelEditor,
        NodesEditor,
        General,
        Servers,
        Hardware,
        ServersBotNotifications,
        StartupSettings,
        SaveSettings,
        MonitoringInfo,
        Users,
        UserGroups,
        Views,
        SecMapDetailedEditor,
        AdditionalSettings,
        DeviceSegments
    }
}
