/*
 * Declares lookup of server ids and of each server's name, priority and address, plus new-id
 * creation, name and license checks, host name and install path.
 */
using System;
using System.Collections.Generic;
using Gardalor;

public interface IServerCatalog : IService
{
    IEnumerable<Guid> GetServerIds();

    string GetServerName(Guid serverId);

    int GetServerPriority(Guid serverId);

    Guid NewServerId();

    bool IsServerNameTaken(string name);

    bool IsLicensed();

    string GetHostName();

    string GetInstallPath();

    string GetServerAddress(Guid serverId);
}
