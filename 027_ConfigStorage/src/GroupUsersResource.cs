/*
 * Lists the users of one group: the route must name an existing group and no user, and each user
 * whose Group.Id matches is returned as a description through RestUserMapper.
 */
using System;
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.System;

class GroupUsersResource : RestResource
{
	private readonly Guid _groupId;

	private readonly Guid _userId;

	private readonly RestUserMapper _converter;
	
	public GroupUsersResource(Guid groupId, Guid userId, RestUserMapper converter)
	{
		_groupId = groupId;
		_userId = userId;
		_converter = converter;
	}
	
	public override object Get(CommonConfig config)
	{
		if (_groupId == Guid.Empty)
		{
			throw new RestNotFoundException();
		}

		if (config.GetGroupById(_groupId) == null)
		{
			throw new RestNotFoundException();
		}
		// A single user under a group cannot be fetched; only the list is served.
		if (_userId != Guid.Empty)
		{
			throw new RestNotFoundException();
		}
		return config.Users.Where(user => user.Group.Id == _groupId).Select(user => _converter.ToRestUserDescription(user)).ToList();
	}
}
