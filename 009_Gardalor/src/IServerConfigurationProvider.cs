/*
 * Extends IReplicationArchiveProvider with events for availability, channels added or removed by
 * Guid, and single-server config changes, plus server state and license parameter calls.
 */
using System;

using Gardalor;

public interface IServerConfigurationProvider : Gardalor.ConfigProviding.IReplicationArchiveProvider
{
	event Action<Gardalor.Common.AvailabilityStatus> AvailabilityChanged;

	event Action<Guid> ChannelAdded;

	event Action<Guid> ChannelRemoved;

	event Action<Gardalor.ConfigProviding.SingleServerConfig> SingleServerConfigChanged;

	/// <summary>
	/// Read-only license information exposed as the active configuration.
	/// </summary>
	ServerLicenseInfo ActiveConfig
	{ get; }


	/// <summary>
	/// Сменить статус сервера.
	/// </summary>
	/// <param name="value">Новый статус сервера.</param>
	void SetServerState(ServerStates value);

	void SaveLicenseParams(Gardalor.Config.LicParams licParams);

	/// <summary>
	/// Checks license parameters and returns a bool instead of throwing.
	/// </summary>
	bool IsLicenseParamsIncorrect(Gardalor.Config.LicParams licParams);
}
