using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Gardalor.Config.Exceptions;

/// <summary>
/// Checks a configuration before it is stored: the storage must not be locked, each user must have a unique
/// login and a group of the configuration, and each enabled channel must be bound to a server of the
/// configuration. The channels are bound (or their binding checked) by the binding handler first. Each fault goes
/// to the subscribers as a ConfigIntegrityError.
/// </summary>
internal class ConfigIntegrityChecker
{
    private readonly CommonConfig _config;
    private readonly UserGroup _editingGroup;
    private readonly IMonitoringGuard _monitoringGuard;
    private readonly IChannelBindingHandler _bindingHandler;
    private readonly List<Action<ConfigIntegrityError>> _subscribers = new List<Action<ConfigIntegrityError>>();

    public ConfigIntegrityChecker(CommonConfig config, UserGroup editingGroup, IMonitoringGuard monitoringGuard, IChannelBindingHandler bindingHandler)
    {
        _config = config;
        _editingGroup = editingGroup;
        _monitoringGuard = monitoringGuard;
        _bindingHandler = bindingHandler;
    }

    public void SubscribeErrors(Action<ConfigIntegrityError> onError)
    {
        _subscribers.Add(onError);
    }

    public void Check()
    {
        if (_monitoringGuard.IsStorageLocked())
            Report("The config storage is locked: the server holds no licence");
        _bindingHandler.CheckUnbindedChannels();
        CheckUsers();
        CheckChannels();
    }

    private void CheckUsers()
    {
        foreach (var sameLogin in _config.Users.Where(u => !string.IsNullOrEmpty(u.Name)).GroupBy(u => u.Name, StringComparer.OrdinalIgnoreCase).Where(g => g.Count() > 1))
            Report(string.Format("The login {0} is given to {1} users", sameLogin.Key, sameLogin.Count()));
        foreach (var user in _config.Users)
        {
            if (user.Group == null || _config.UserGroups.All(g => g.Id != user.Group.Id))
                Report(string.Format("The user {0} ({1}) has no group of the configuration", user.Name, user.Id));
        }
    }

    private void CheckChannels()
    {
        foreach (var channel in _config.ChannelsConfig.SecChannels.Where(c => !c.IsDisabled))
        {
            ChannelBindings bindings;
            if (!_config.ChannelsBindings.TryGetValue(channel.Id, out bindings) || !_config.HasServer(bindings.ServerId))
                Report(string.Format("The channel {0} ({1}) is bound to no server of the configuration", channel.Name, channel.Id));
        }
    }

    private void Report(string description)
    {
        var error = new ConfigIntegrityError(description + (_editingGroup == null ? string.Empty : " (group " + _editingGroup.Name + ")"));
        foreach (var subscriber in _subscribers)
            subscriber(error);
    }
}
