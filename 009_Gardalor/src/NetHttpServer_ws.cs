/*
 * Declares a registry that returns server configuration providers by index or a default one, and a
 * store that saves settings and generates server ids and new settings.
 */
using System;


public interface IServerRegistry : Gardalor.IService
{
	IServerConfigurationProvider GetServerConfig(int serverIndex);
	IServerConfigurationProvider GetDefaultServerConfig();
}


public interface IServerSettingsStore : Gardalor.IService
{
	void SaveServerSettings(Gardalor.Config.ServerSettings serverSettings);

	void SaveSingleServerConfig(Gardalor.ConfigProviding.SingleServerConfig singleServerConfig);

	Guid GenerateServerId();

	Gardalor.Config.ServerSettings GenerateNewServerSettings();
}
