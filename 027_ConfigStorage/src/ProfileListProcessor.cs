/*
 * Answers a profile list request for the authenticated user. It loads that user's configuration,
 * builds profiles for the user's group, and returns either full profiles with grids and cells or
 * only id and name pairs.
 */
using Gardalor;
using Gardalor.Config;
using System.Linq;
using ConfigStorage.RequestProcessors;
using ConfigStorage.RequestProcessors.ServerSideCommandsProcessors.Profiles;

internal class ProfileListProcessor : RealTimeChannelCommandProcessorBase
{
	private readonly ServerProvidingService _serverProvidingService;
	/// <summary>
	/// Only an explicit true returns full Profile objects. Both false, the default, and null return
	/// the shorter MapInfo list.
	/// </summary>
	public bool? WithGrids = false;

	public ProfileListProcessor(Gardalor.Config.ICommonConfigReader commonConfigReader,
		IVideoServerBehaviour videoserverBehaviour, ServerProvidingService serverProvidingService) : base(commonConfigReader,
		videoserverBehaviour)
	{
		this._serverProvidingService = serverProvidingService;
	}

	protected override object ProcessWithChannels(ICommandContext context)
	{
		var authInfo = User.GetAuthInfo();
		var config = _serverProvidingService.ConfigProvider.TryGetConfigForUser(authInfo, string.Empty, true);
		// A null configuration is turned into an ExecuteException naming the user, rather than a
		// failure later inside ProfileBuilder.
		if (config == null)
		{
			throw new ExecuteException($"Failed to get config for user {authInfo.UserName}");
		}

		var configChannelGroupsProcessor = new ProfileBuilder(config);
		var profiles = configChannelGroupsProcessor.GetProfilesForGroup(User.Group.Id);
		if (WithGrids == true)
		{
			return profiles;
		}

		return profiles.Select(profile => new MapInfo() { Id = profile.Id, Name = profile.Name }).ToList();
	}
}
