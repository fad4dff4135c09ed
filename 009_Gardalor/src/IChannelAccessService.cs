/*
 * Declares channel lookup by id or number, user authorization by login and password, and a
 * per-user forbidden-channel check.
 */
using System;
using Gardalor;
using Gardalor.Config;

internal interface IChannelAccessService
{
    IChannelDescription GetChannel(Guid channelId);
    IChannelDescription GetChannel(int channelNumber);
    User TryGetAuthorizedUser(string login, string password);
    bool IsChannelForbidden(User user, Guid channelId, bool isArchiveMode);
}
