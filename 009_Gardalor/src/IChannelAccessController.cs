/*
 * Declares lookup of channels by Guid or index, turning a login and password into a user, per-user
 * channel checks with an archive flag, and two global flags.
 */
using System;
using Gardalor;

internal interface IChannelAccessController
{
	IChannelDescription GetChannelById(Guid channelId);


	IChannelDescription GetChannelByIndex(int channelIndex);


	Gardalor.Config.User TryGetAuthorizedUser(string login, string password);


	bool IsChannelForbidden(Gardalor.Config.User user, Guid channelId, bool isArchiveMode);

	bool IsAuthorizationDisabled { get; }

	bool IsMjpegAllowed { get; }
}
