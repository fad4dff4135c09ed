/*
 * Declares the read side of config storage. It covers the common config, per-server config bytes
 * and attachment status looked up by Guid, storage and connection status, videowall and
 * remote-client info, and raw data.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ConfigProviding;
using Gardalor.Config;

interface IConfigSource
{
    Gardalor.Config.CommonConfig GetConfig();
    TimedServersConnectionsInfo GetTimedServersConnectionsInfo();
    StorageStatus GetStorageStatus();
    byte[] GetServerConfigBytes(System.Guid serverId);
    List<Guid> FilterServerIds(List<Guid> serverIds);
    CommonConfigInfo GetCommonConfigInfo();
    Gardalor.ClientServer.Videowall.VideowallConfig GetVideowallConfig();
    Gardalor.ClientServer.ServerAttachmentStatus GetServerAttachmentStatus(Guid serverId);
    ConfigStorage.Common.DateTimeLabel GetLastModifiedLabel();
    Gardalor.ClientServer.RemoteClientControl.SystemRemoteClientsInfo GetRemoteClientsInfo();
    byte[] GetRawConfigData();
    /// <summary>
    /// Unlike GetConfig, this takes the caller's AuthInfo, so the returned config can depend on the
    /// user.
    /// </summary>
    CommonConfig GetConfigForConfigure(AuthInfo authInfo);
}
