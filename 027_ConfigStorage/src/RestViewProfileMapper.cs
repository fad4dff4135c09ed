/*
 * Reads and writes view profiles, which are stored as SecMap objects whose channel placements live
 * in config.ChannelsBindings. Reading lists every channel bound to the map with its grid index.
 * Writing fills in a default name and grid type, creates or updates the map, then rebinds every
 * channel so the map holds exactly the requested positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.System;

internal class RestViewProfileMapper
{
    public RestViewProfile ToRestViewProfile(CommonConfig config, Guid secMapId)
    {
        var map = config.SecMaps.FirstOrDefault(secMap => secMap.Id == secMapId);
        if (map == null)
        {
            throw new RestNotFoundException();
        }

        var items = new List<RestViewProfileItem>();
        // Channels not bound to this map are skipped, so the profile lists only placed channels.
        foreach (var bindings in config.ChannelsBindings)
        {
            if (bindings.Value.MapContainsSecMap(map) == false)
            {
                continue;
            }

            int gridIndex = bindings.Value.MapIndexBySecMap(map);

            var item = new RestViewProfileItem
                         {
                             GridIndex = gridIndex,
                             ChannelId = bindings.Key
                         };
            items.Add(item);
        }

        return new RestViewProfile
                   {
                       Id = map.Id,
                       Name = map.Name,
                       GridType = map.GridType,
                       ChannelsPositions = items
                   };
    }

    public void ModifyConfig(CommonConfig config, RestViewProfile restViewProfile)
    {
        if (string.IsNullOrEmpty(restViewProfile.Name))
        {
            // Defaults are written back into the incoming object, so the caller sees the chosen
            // name and grid type.
            restViewProfile.Name = GenerateNewViewProfileName(config);
        }

        if (restViewProfile.GridType == GridTypes.undefined)
        {
            restViewProfile.GridType = GridTypes.t3x4;
        }

        var map = CreateOrUpdateSecMap(config, restViewProfile);

        int gridCapacity = GridTypesHelper.TypeCapacity(restViewProfile.GridType);

        foreach (var bindings in config.ChannelsBindings)
        {
            // Positions naming channels absent from ChannelsBindings are ignored, and for a
            // repeated channel only the first position counts.
            var position = restViewProfile.ChannelsPositions.FirstOrDefault(item => item.ChannelId == bindings.Key);
            if (position == null)
            {
                bindings.Value.MapRemoveSecMap(map);
                continue;
            }

            // If the capacity is 12, index 12 throws and the message gives the range 0 to 11;
            // channels handled earlier in the loop have already been rebound by then.
            if (position.GridIndex >= gridCapacity)
            {
                throw new RestParsingException(string.Format("value of {0} is incorrect, because GridIndex for Grid ({1}) should be in interval from 0 to {2}", "GridIndex", restViewProfile.GridType, gridCapacity - 1));
            }

            bindings.Value.MapRemoveSecMap(map);

            bindings.Value.MapAdd(map, position.GridIndex);
        }
    }

    private static string GenerateNewViewProfileName(CommonConfig config)
    {
        // Appends the map count plus one, so with 3 maps the new name ends in 4.
        return string.Format(Localization.Strings.Configurator.MapsConfigEditor.NewProfileDefaultName + " {0}", config.SecMapsCount + 1);
    }

    private SecMap CreateOrUpdateSecMap(CommonConfig config, RestViewProfile restViewProfile)
    {
        // An empty Id is rejected, so a client must choose the profile's Id even when creating
        // one.
        if (restViewProfile.Id == Guid.Empty)
        {
            throw new RestParsingException(string.Format("value of {0} is empty", "Id"));
        }

        var map = config.SecMaps.FirstOrDefault(secMap => secMap.Id == restViewProfile.Id);
        if (map == null)
        {
            map = new SecMap
                      {
                          Id = restViewProfile.Id
                      };
            config.AddMap(map);
        }

        map.Name = restViewProfile.Name;

        map.GridType = restViewProfile.GridType;

        return map;
    }
}
