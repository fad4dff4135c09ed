/*
 * Stores each plugin's general settings as a byte array in CommonConfig.PluginSettings, keyed by
 * plugin GUID, and builds the SettingsHost that a plugin editor receives. The host carries the
 * server URL, the credentials, the plugin GUID, the channel together with the root security
 * object, and the common config.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;
namespace Configurator.TabCameras.TabAnalyze
{
  internal class PluginSettings : IPluginSettings
  {
    private readonly CommonConfig _cmnConfig;

    public PluginSettings(CommonConfig cmnConfig)
    {
      _cmnConfig = cmnConfig;
    }

    public byte[] GetPluginSettings(Guid pluginId)
    {
      if (_cmnConfig.PluginSettings.ContainsKey(pluginId))
        return _cmnConfig.PluginSettings[pluginId];
      // An unknown GUID yields an empty array rather than null, but a stored null placeholder is
      // returned as null.
      return new byte[0];
    }

    public void ReplacePluginSettings(Guid pluginId, byte[] newData)
    {
      if (_cmnConfig.PluginSettings.ContainsKey(pluginId))
        _cmnConfig.PluginSettings[pluginId] = newData;
      else
        _cmnConfig.PluginSettings.Add(pluginId, newData);
    }

    public void AddEmptyPluginSettings(Guid pluginId)
    {
      if (_cmnConfig.PluginSettings.ContainsKey(pluginId))
        return;
      // Null marks a slot with no data, and an existing entry is never overwritten by this call.
      _cmnConfig.PluginSettings.Add(pluginId, null);
    }

    public void ClearPluginSettings(Guid pluginId)
    {
      _cmnConfig.PluginSettings.Remove(pluginId);
    }

    public SettingsHost CreateSettingsHost(IChannelAnalyticsSettings channelAnalyticsSettings,
      ConfiguratorServerInfo configuratorServerInfo,
      IChannelServerProvider channelServerProvider,
      PluginDefinition pDef,
      ICommonConfigReader commonConfigReader)
    {
      bool csPedicate;
      var serverProvider = channelServerProvider.GetServerByChannelId(channelAnalyticsSettings.ChannelGeneralSettings.Id, out csPedicate);
      var chanelServerProvider = channelServerProvider.GetServers().FirstOrDefault(server => server.Id == serverProvider?.Id);
      // The channel server's URL is looked up by id when there is no configurator server info, or
      // when the channel's server is found and differs from the configurator's server. Otherwise
      // the host root of the configurator's own URL and port is used.
      var serverUrl = configuratorServerInfo == null || chanelServerProvider != null && chanelServerProvider.Id != configuratorServerInfo.ServerId
        ? channelServerProvider.GetServerUrlById(serverProvider.Id)
        : RestTools.GetHostRoot(configuratorServerInfo.Credentials.ServerUrl, configuratorServerInfo.Credentials.Port);
      // Credentials stay empty unless configurator server info is present.
      var authInfo = AuthInfo.CreateFromStrings(string.Empty, string.Empty);
      if (configuratorServerInfo != null)
        authInfo = configuratorServerInfo.Credentials.ToAuthInfo();
      var commonConfig = commonConfigReader.GetCommonConfig();
      var generalSettings = channelAnalyticsSettings.ChannelGeneralSettings as ChannelGeneralSettings;
      if (generalSettings == null)
        throw new GardalorException("expected ChannelAnalyticsSettings");
      var hostInfo = new HostChannelInfo(generalSettings.SecChannel, commonConfig.ChannelsConfig.RootSecObject);
      return new SettingsHost(serverUrl, authInfo, pDef.PluginType.GUID, hostInfo, commonConfig);
    }
  }
}
