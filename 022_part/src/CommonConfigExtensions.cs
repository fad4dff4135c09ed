/*
 * Converts a CommonConfig into a MessengerCommonConfig. It projects the servers, secure channels,
 * users and user groups into transfer objects and adds the server version and product type from
 * the current ProductApi. Binding data comes from config.ChannelsBindings, keyed by channel id. It
 * supplies each channel's server, and the two private helpers read it when they scan every channel
 * to build each group's forbidden lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Gardalor.Config.XmlSerialization;
using Gardalor.MessengerBotIntegration.DataTransferObject;

internal static class CommonConfigExtensions
{
	public static MessengerCommonConfig ConvertToMessengerConfig(this CommonConfig config)
	{
		// Url joins Ip and Port with a colon and no scheme, so Ip host1 and Port 8080 give
		// "host1:8080".
		var secServers =
			from secServer in config.Servers
			select new XmlServerInfo
			{
				Id = secServer.Id,
				Name = secServer.Name,

				Url = $"{secServer.Ip}:{secServer.Port}"
			};
		// The Dictionary indexer throws KeyNotFoundException for a channel id missing from
		// ChannelsBindings, so every secure channel needs a binding; ArchiveMode is sent as its
		// enum name text.
		var secChannels =
			from channel in config.ChannelsConfig.SecChannels
			select new XmlChannelInfo
			{

				Id = channel.Id,
				Name = channel.Name,
				Description = channel.Description,
				IsDisabled = channel.IsDisabled,
				AttachedToServer = config.ChannelsBindings[channel.Id].ServerId,
				IsSoundOn = channel.IsSoundOn,
				IsArchivingEnabled = channel.ArchiveEnabled,
				IsPtzOn = channel.IsPTZ,
				IsTransmitSoundOn = channel.IsTransmitSoundOn,
				ArchiveMode = channel.ArchiveMode.ToString()
			};

		var users =
			from user in config.Users
			select new UserInfo()
			{
				Id = user.Id,
				IsBlocked = user.IsBlocked,
				Name = user.Name,
				PassHash = user.PassHash,
				UserGroup = user.Group.Id
			};

		// Each group calls both helpers, so building the groups walks all secure channels twice
		// per group; PtzPriority is sent as its underlying integer value.
		var userGroups =
			from userGroup in config.UserGroups
			select new UserGroupInfo()
			{
				Id = userGroup.Id,
				CanAccessArchiveMarks = userGroup.CanAccessArchiveMarks,
				CanAccessReports = userGroup.CanAccessReports,
				CanReceiveSound = userGroup.CanReceiveSound,
				CanUseArchiveExport = userGroup.CanUseArchiveExport,
				Name = userGroup.Name,
				PtzPriorityLevel = (int)userGroup.PtzPriority,
				ForbiddenArchiveChannels = GetForbiddenArchiveChannels(config, userGroup),
				ForbiddenRealtimeChannels = GetForbiddenRtChannels(config, userGroup),
				ForbiddenAnaliticModules = userGroup.ForbiddenAnaliticModules,
				ForbiddenPlans = userGroup.ForbiddenPlans,
				CanAccessPlans = userGroup.CanAccessPlans,
				CanAccessSearch = userGroup.CanAccessSearch,
				CanAccessToAllUsersInUnifiedLog = userGroup.CanAccessToAllUsersInUnifiedLog,
				CanAccessUnifiedLog = userGroup.CanAccessUnifiedLog,
				CanBrowsingVideowall = userGroup.CanBrowsingVideowall,
				CanConfigureVideowall = userGroup.CanConfigureVideowall,
				CanChangeChannelMode = userGroup.CanChangeChannelMode,
				CanExportVideoToAvi = userGroup.CanExportVideoToAvi,
				CanManageRec = userGroup.CanManageRec,
				CanPtz = userGroup.CanPTZ,
				CanTransmitSound = userGroup.CanTransmitSound
			};

		// The four query expressions above are deferred, so their mapping and dictionary lookups
		// run only when these sequences are enumerated.
		var result = new MessengerCommonConfig
		{
			Servers = secServers,
			ServerVersion = Gardalor.ProductApi.GetCurrent().GetServerVersion(),
			ProductType = Gardalor.ProductApi.GetCurrent().GetProductType(),
			Channels = secChannels,
			Users = users,
			UserGroups = userGroups
		};
		return result;
	}

	/// <summary>
	/// Collects, in SecChannels order, the ids of channels whose binding reports archive access
	/// forbidden for the group; the list is empty when none are, and a channel without a binding
	/// throws.
	/// </summary>
	private static IEnumerable<Guid> GetForbiddenArchiveChannels(this CommonConfig config, UserGroup userGroup)
	{
		ChannelsConfig channelsConfig = config.ChannelsConfig;
		Dictionary<Guid, ChannelBindings> channelsBindings = config.ChannelsBindings;
		var forbidden = new List<Guid>();
		foreach (var channel in channelsConfig.SecChannels)
		{
			if (channelsBindings[channel.Id].IsArchiveForbidden(userGroup))
			{
				forbidden.Add(channel.Id);
			}
		}
		return forbidden;
	}

	/// <summary>
	/// Same scan as the archive helper, but it tests real-time viewing through IsRealTimeForbidden.
	/// </summary>
	private static List<Guid> GetForbiddenRtChannels(this CommonConfig config, UserGroup userGroup)
	{
		ChannelsConfig channelsConfig = config.ChannelsConfig;
		Dictionary<Guid, ChannelBindings> channelsBindings = config.ChannelsBindings;
		var forbidden = new List<Guid>();
		foreach (var channel in channelsConfig.SecChannels)
		{
			if (channelsBindings[channel.Id].IsRealTimeForbidden(userGroup))
			{
				forbidden.Add(channel.Id);
			}
		}
		return forbidden;
	}
}
