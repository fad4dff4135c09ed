/*
 * Exposes security objects from the channels config over REST, with Guid.Empty as the collection
 * route. Get maps one object through SecObjectMapper. Post and Put parse a JSON RestSecObject
 * array and apply each item through ModifyConfig after an existence check. Delete removes one
 * object by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.Channels;
using Newtonsoft.Json;

class SecObjectResource : RestResource
{
	private readonly Guid _secObjectId;

	private readonly SecObjectMapper _converter;

	public SecObjectResource(Guid secObjectId, SecObjectMapper converter)
	{
		_secObjectId = secObjectId;
		_converter = converter;
	}

	public override object Get(CommonConfig config)
	{
		// With no id in the route the root security object is returned, so Get has no list form;
		// the id goes to ToRestSecObject without a lookup here.
		var id = _secObjectId == Guid.Empty ? config.ChannelsConfig.RootSecObject.Id : _secObjectId;

		return _converter.ToRestSecObject(config, id);
	}
	
	public override RestObjectsCreated Post(CommonConfig config, string item)
	{
		if (_secObjectId != Guid.Empty)
		{
			throw new RestNotFoundException();
		}

		var restSecObjects = JsonConvert.DeserializeObject<List<RestSecObject>>(item);
		if (!restSecObjects.Any())
		{
			throw new RestParsingException("no secobjects to add");
		}

		foreach (var secObject in restSecObjects)
		{
			// Blank ids are replaced before the duplicate check, and the new Guid is what the
			// returned list reports.
			if (secObject.Id == Guid.Empty)
			{
				secObject.Id = Guid.NewGuid();
			}
		
			if (config.ChannelsConfig.GetSecObject(secObject.Id) != null)
			{
				throw new RestParsingException(string.Format("value of {0} is dublicated in config ", "Id"));
			};

			_converter.ModifyConfig(config, secObject);
		}
		return new RestObjectsCreated(restSecObjects.Select(o => o.Id).ToList());
	}

	public override void Put(CommonConfig config, string item)
	{
		if (_secObjectId != Guid.Empty)
		{
			throw new RestNotFoundException();
		}
		var restSecObjects = JsonConvert.DeserializeObject<List<RestSecObject>>(item);
		if (!restSecObjects.Any())
		{
			throw new RestParsingException("no secobjects to modify");
		}

		// An exception thrown inside the lambda ends List.ForEach, so items after a missing one
		// are not applied, while earlier ones already were.
		restSecObjects.ForEach(so =>
		                       	{
		                       		if (config.ChannelsConfig.GetSecObject(so.Id) == null)
		                       		{
		                       			throw new RestParsingException(string.Format("value of {0} is not found in config ", "Id"));
		                       		}

		                       		_converter.ModifyConfig(config, so);
		                       	});
	}
	
	public override void Delete(CommonConfig config)
	{
		if (config.ChannelsConfig.GetSecObject(_secObjectId) == null)
		{
			throw new RestNotFoundException();
		}
		
		config.ChannelsConfig.RemoveSecObject(_secObjectId);
	}
}
