/*
 * Returns servers from CommonConfig as full RestServer objects built by id: all of them when the
 * route id is Guid.Empty, otherwise the one found by GetServer or a not-found error.
 */
using System;
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;

class ServerResource : RestResource
{
	private readonly Guid _serverId;

	private readonly RestServerMapper _converter;

	public ServerResource(Guid secServerId, RestServerMapper converter)
	{
		_serverId = secServerId;
		_converter = converter;
	}
	
	public override object Get(CommonConfig config)
	{
		if (_serverId == Guid.Empty)
		{
			return config.Servers.Select(server => _converter.ToRestServer(config, server.Id)).ToList();
		}

		if (config.GetServer(_serverId) == null)
		{
			throw new RestNotFoundException();
		}

		return _converter.ToRestServer(config, _serverId);
		
	}
}
