/*
 * Declares the write side of config storage. It covers saving or resetting the whole config and
 * attaching a system on behalf of a user. It also covers per-server edits keyed by Guid: license,
 * address, port, name, config bytes, reattachment and deletion.
 */
using Gardalor;
using System;
using Gardalor.ConfigProviding;
using Gardalor.Config;

interface IConfigWriter
{
    void SaveServerLicense(LicParams param, System.Guid serverId);
    void AttachSystemAndSaveConfig(CommonConfig attachableConfig, User executingUser);
    void DeleteServerConfig(System.Guid serverId);
    void ResetConfig();
    void ReattachServer(System.Guid serverId);
    void SetServerAddress(System.Guid serverId, string address);
    void SetServerPort(System.Guid serverId, int port);
    void SaveConfig(CommonConfig newConfig);
    void SaveServerConfigBytes(byte[] configBytes, System.Guid serverId);
    void SaveVideowallConfig(Gardalor.ClientServer.Videowall.VideowallConfig videowallConfig);
    void SetServerName(string name, System.Guid serverId);
    /// <summary>
    /// Links the user described by AuthInfo to the server at the given URL.
    /// </summary>
    void AssignUserToServer(Gardalor.AuthInfo authInfo, string serverUrl);
    /// <summary>
    /// Keeps what a server reported of its connected clients (JSON).
    /// </summary>
    void SaveClientsInfoToStorage(string jsonInfo, System.Guid serverId);
}
