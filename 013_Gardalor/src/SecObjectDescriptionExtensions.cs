using System.Collections.Generic;

namespace Gardalor
{
    /// <summary>
    /// The channels of a security object and of all the objects below it.
    /// </summary>
    public static class SecObjectDescriptionExtensions
    {
        public static List<IChannelDescription> GetAllChildrenChannelDescriptions(this ISecObjectDescription description)
        {
            var channels = new List<IChannelDescription>(description.Channels ?? new List<IChannelDescription>());
            foreach (var child in description.ChildObject ?? new List<ISecObjectDescription>())
                channels.AddRange(child.GetAllChildrenChannelDescriptions());
            return channels;
        }

        /// <summary>The channel's settings: the description itself when it is a channel of the configuration, else a channel made from it.</summary>
        public static Gardalor.Config.SecChannel ConstructSecChannel(this IChannelDescription description)
        {
            return description as Gardalor.Config.SecChannel ?? new Gardalor.Config.SecChannel { Id = description.Id, Name = description.Name };
        }
    }
}
