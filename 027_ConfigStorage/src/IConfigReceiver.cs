/*
 * Declares a receiver contract over the configuration store. Per-server calls keyed by a server
 * Guid set a server's license, port or name, save its raw config bytes, or delete its config.
 * Parameterless calls return system-wide views, such as the common config, storage status,
 * videowall config, last-modified label and remote-client info.
 */
using System;
using Gardalor;
using ConfigStorage;
using Gardalor.ConfigProviding;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Videowall;
using Gardalor.Config;
using Gardalor.ClientServer.RemoteClientControl;

public interface IConfigReceiver
{
    void SaveServerLicense(LicParams param, Guid serverId);
    void DeleteServerConfig(Guid serverId);
    void SetServerPort(Guid serverId, int port);
    void SaveServerConfigBytes(byte[] configBytes, Guid serverId);
    CommonConfig ReceiveConfig();
    StorageStatus ReceiveStorageStatus();
    byte[] GetServerConfigBytes(System.Guid serverId);
    CommonConfigInfo ReceiveStorageCommonConfigInfo();
    VideowallConfig GetVideowallConfig();
    ServerAttachmentStatus GetServerAttachmentStatus(Guid serverId);
    ConfigStorage.Common.DateTimeLabel GetLastModifiedLabel();
    void SetServerName(string name, Guid serverId);
    byte[] GetRawConfigData();
    SystemRemoteClientsInfo GetRemoteClientsInfo();
}
