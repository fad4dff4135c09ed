using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Config
{
    /// <summary>A security object of the configuration: a folder of channels and of other security objects.</summary>
    [Serializable]
    public partial class SecObject
    {
        public SecObject()
        {
            Id = Guid.NewGuid();
            childObjects = new List<SecObject>();
            channels = new List<SecChannel>();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public Guid ParentId { get; set; }

        public List<SecObject> childObjects { get; set; }

        public List<SecChannel> channels { get; set; }

        /// <summary>The channels of this object and of all objects under it.</summary>
        public List<SecChannel> GetAllChannels()
        {
            return channels.Concat(childObjects.SelectMany(child => child.GetAllChannels())).ToList();
        }

        /// <summary>The object of this tree that holds the channel directly, or null.</summary>
        public SecObject FindSecObjectContainingChannelId(Guid channelId)
        {
            if (channels.Any(c => c.Id == channelId))
                return this;
            return childObjects.Select(child => child.FindSecObjectContainingChannelId(channelId)).FirstOrDefault(found => found != null);
        }
    }
}
