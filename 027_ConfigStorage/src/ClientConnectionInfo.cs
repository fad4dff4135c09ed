/*
 * Holds a fixed snapshot of one connected client: its address, description, user name, channel and
 * monitor ids, and user object, all set once by the constructor and exposed read-only.
 */
using System;
using Gardalor.Config;

internal sealed class ClientConnectionInfo
{
    public ClientConnectionInfo(
        string ipAddress,
        string clientDescription,
        string userName,
        Guid infoChannelId,
        Guid monitorId,
        User user)
    {
        _ipAddress = ipAddress;
        _clientDescription = clientDescription;
        _userName = userName;
        _infoChannelId = infoChannelId;
        _monitorId = monitorId;
        User = user;
    }

    public string IpAddress => _ipAddress;

    public string ClientDescription => _clientDescription;

    public string UserName => _userName;

    public Guid InfoChannelId => _infoChannelId;

    public Guid MonitorId => _monitorId;

    /// <summary>
    /// Unlike the other values, User has no separate backing field, but it is just as fixed after
    /// construction.
    /// </summary>
    public User User { get; }

    private readonly string _ipAddress;

    private readonly string _clientDescription;

    private readonly string _userName;

    private readonly Guid _infoChannelId;

    private readonly Guid _monitorId;
}
