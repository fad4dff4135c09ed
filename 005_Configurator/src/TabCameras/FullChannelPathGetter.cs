/*
 * Builds a channel's location path as a list starting with the channel name, then each enclosing
 * object up to the root, skipping empty names. The walk stops when the parent lookup returns null
 * or throws GardalorException. Example: Cam1 inside Floor2 inside Building gives Cam1, Floor2,
 * Building.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;

namespace Configurator.TabCameras
{
    static class FullChannelPathGetter
    {
        public static List<string> GetFullChannelPath(Guid channelId, string name, CommonConfig config)
        {
            var parentSecObj = config.ChannelsConfig.RootSecObject.FindSecObjectContainingChannelId(channelId);
            var path = new List<string> { name };
            if (parentSecObj == null)
            {
                return path;
            }

            var secObj = parentSecObj;
            while (secObj != null)
            {
                if (!string.IsNullOrEmpty(secObj.Name))
                {
                    path.Add(secObj.Name);
                }
                try
                {
                    secObj = config.ChannelsConfig.GetParentSecObject(secObj.Id);
                }
                catch (GardalorException)
                {
                    secObj = null;
                }
            }
            return path;
        }
    }
}
