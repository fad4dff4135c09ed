/*
 * Holds a worker-count default and declares the config storage service. The service stores bytes
 * under a string key, reads the common config from storage or from a file, serves videowall
 * config, and makes backups.
 */
using System;
using ConfigStorage.Common;
using Gardalor.ConfigProviding;
using Gardalor.ClientServer.Videowall;
using Gardalor.Config;

static class ServiceDefaults
{
    public const int DefaultWorkerCount = 4;
}

interface IConfigStorageService : Gardalor.IService
{
    void ApplyVideowallConfig(VideowallConfig videowallConfig);
    void StoreConfigBytes(string key, byte[] configBytes);
    Gardalor.Config.CommonConfig GetConfig();
    Gardalor.Config.CommonConfig GetConfigFromFile();
    VideowallConfig GetVideowallConfig();
    byte[] GetServerConfigBytes(System.Guid serverId);
    void MakeBackup(CommonConfig newConfig);
}
