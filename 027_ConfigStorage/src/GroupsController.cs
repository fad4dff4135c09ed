/*
 * Serves user groups from CommonConfig over REST, with Guid.Empty as the collection route and any
 * other id naming one group. Get returns descriptions for the collection or the full group for one
 * id. Post and Put parse a JSON RestGroup array, validate each item and pass it to
 * GroupConverter.ModifyConfig. Delete removes the group found by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.System;
using Newtonsoft.Json;

class GroupsController : RestResource
{
	private readonly Guid _groupId;

	private readonly GroupConverter _converter;

	public GroupsController(Guid groupId, GroupConverter converter)
	{
		_groupId = groupId;
		_converter = converter;
	}

	public override object Get(CommonConfig config)
	{
		if (_groupId == Guid.Empty)
		{
			return config.UserGroups.Select(group => _converter.ToRestGroupDescription(group)).ToList();
		}

		var userGroup = config.GetGroupById(_groupId);
		if (userGroup == null)
		{
			throw new RestNotFoundException();
		}
		
		return _converter.ToRestGroup(userGroup, config);
	}

	public override RestObjectsCreated Post(CommonConfig config, string item)
	{
		if (_groupId != Guid.Empty)
		{
			throw new RestNotFoundException();
		}

		var groups = JsonConvert.DeserializeObject<List<RestGroup>>(item);
		if (!groups.Any())
		{
			throw new RestParsingException("no groups to add");
		}
		
		// Each group is validated and applied before the next is read, so a failure part way
		// leaves earlier groups already passed to ModifyConfig.
		foreach (var group in groups)
		{
			if (group.Id == Guid.Empty)
			{
				group.Id = Guid.NewGuid();
			}

			// New groups must be unique by both id and name, and the id check runs after a blank
			// id has been replaced by a new Guid.
			if (config.GetGroupById(group.Id) != null)
			{
				throw new RestParsingException(string.Format("group with id={0} is dublicated in config", group.Id));
			}

			if (config.GetGroupByName(group.Name) != null)
			{
				throw new RestParsingException(string.Format("group with name={0} is dublicated in config", group.Name));
			}

			if (!group.ConfiguringType.HasValue)
			{
				throw new RestParsingException(string.Format("value of {0} is empty", "ConfiguringType"));
			}

			// Post refuses the SeniorAdmin type; the message treats a group of that type as one
			// that may exist only once.
			if (group.ConfiguringType == ConfiguringType.SeniorAdmin)
			{
				throw new RestParsingException(string.Format("value of {0} ({1}) is incorrect, because it is impossible to create second group of type {2}", "ConfiguringType", group.ConfiguringType, group.ConfiguringType));
			}

			_converter.ModifyConfig(config, group);
		}

		return new RestObjectsCreated(groups.Select(group => group.Id).ToList());
	}

	public override void Put(CommonConfig config, string item)
	{
		if (_groupId != Guid.Empty)
		{
			throw new RestNotFoundException();
		}
		
		var modifiedGroups = JsonConvert.DeserializeObject<List<RestGroup>>(item);
		if (!modifiedGroups.Any())
		{
			throw new RestParsingException("no groups to modify");
		}

		foreach (var group in modifiedGroups)
		{
			if (config.GetGroupById(group.Id) == null)
			{
				throw new RestParsingException(string.Format("value of {0} is not found in config", "Id"));
			}
			// Unlike Post, Put does not require ConfiguringType: a null value compares unequal to
			// SeniorAdmin in this lifted comparison, so it passes the check.
			if (group.ConfiguringType == ConfiguringType.SeniorAdmin)
			{
				throw new RestParsingException(string.Format("value of {0} ({1}) is incorrect, because it is impossible to create second group of type {2}", "ConfiguringType", group.ConfiguringType, group.ConfiguringType));
			}
			
			_converter.ModifyConfig(config, group);
		}
	}

	public override void Delete(CommonConfig config)
	{
		var group = config.GetGroupById(_groupId);
		if (group == null)
		{
			throw new RestNotFoundException();
		}

		config.RemoveUserGroup(group);
	}
}
