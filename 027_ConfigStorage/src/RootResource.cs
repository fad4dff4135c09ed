/*
 * Answers only the root route: any non-empty id is not found, and an empty one returns the
 * manufacturer list from DeviceManufacturerMapper.
 */
using System;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;

class RootResource : RestResource
{
	private readonly Guid _resourceId;

	private readonly DeviceManufacturerMapper _manufacturerMapper;

	public RootResource(Guid resourceId, DeviceManufacturerMapper manufacturerMapper)
	{
		_resourceId = resourceId;
		_manufacturerMapper = manufacturerMapper;
	}

	public override object Get(CommonConfig config)
	{
		if (_resourceId != Guid.Empty)
		{
			throw new RestNotFoundException();
		}

		return _manufacturerMapper.GetDeviceManufacturers();
	}
}
