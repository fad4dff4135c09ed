/*
 * Turns configuration maps into profiles for one user group. Each map the group has is made a
 * profile, and its cells come from scanning every channel's binding list for an entry that points
 * to that map.
 */
using Gardalor;
using Gardalor.Config;
using ConfigStorage.RequestProcessors.ServerSideCommandsProcessors.Profiles;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Класс, загружающий список групп каналов из конфигурации
/// </summary>
internal class ProfileBuilder
{
	/// <summary>
	/// Конфигурация
	/// </summary>
	private readonly CommonConfig _config;

	/// <summary>
	/// Конструктор
	/// </summary>
	/// <param name="config">Конфигурация</param>
	public ProfileBuilder(CommonConfig config)
	{
		_config = config;
	}

	/// <summary>
	/// Загрузка списка групп каналов
	/// </summary>
	/// <param name="userGroupId">идентификатор группы текущего пользователя</param>
	public IEnumerable<Profile> GetProfilesForGroup(Guid userGroupId)
	{
		var channelBindings = _config.ChannelsBindings;
		var result = new List<Profile>();
		foreach (var secMap in _config.SecMaps)
		{
			// Maps for which UserGroupHasSecMap returns false are left out. If no map matches, the
			// result is an empty list.
			if (_config.UserGroupHasSecMap(userGroupId, secMap))
			{
				var profile = CreateProfile(channelBindings, secMap);
				result.Add(profile);
			}
		}
		return result;
	}

	private Profile CreateProfile(Dictionary<Guid, ChannelBindings> channelBindings, SecMap secMap)
	{
		var profile = new Profile
		{
			Id = secMap.Id,
			Name = secMap.Name,
			GridType = secMap.GridType,
			Cells = new List<ProfileCell>()
		};
		foreach (var channelBinding in channelBindings)
		{
			var mapsList = channelBinding.Value.MapsList;
			// Only the first entry for this map is used, so a channel gets at most one cell per
			// profile, and channels with no entry get none. Example: a channel whose entry has
			// index 3 becomes a cell with Position 3.
			var sequeueItem = mapsList.FirstOrDefault(pair => pair.secMap.Id == secMap.Id);
			if (sequeueItem != null)
			{
				var channelId = channelBinding.Key;
				var profileCell = new ProfileCell()
				{
					Position = sequeueItem.index,
					CameraId = channelId
				};
				profile.Cells.Add(profileCell);
			}
		}

		return profile;
	}
}
