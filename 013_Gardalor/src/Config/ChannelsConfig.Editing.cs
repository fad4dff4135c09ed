using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Scenario;

namespace Gardalor.Config
{
    /// <summary>The camera tree's editing of the channels' tree: copy out, paste in, order, delete.</summary>
    public partial class ChannelsConfig
    {
        /// <summary>
        /// A configuration of copies of the given objects (with all under them) and channels, under a new root: the
        /// camera tree's buffer and its export to a file. Either list may be null.
        /// </summary>
        public static ChannelsConfig ExtractChannelsConfig(IEnumerable<SecObject> secObjects, IEnumerable<SecChannel> secChannels)
        {
            var extracted = new ChannelsConfig();
            SecObject root = extracted.RootSecObject;
            foreach (SecObject secObject in secObjects ?? Enumerable.Empty<SecObject>())
                extracted.AddSecObject(root, ObjectCloner.DeepClone(secObject));
            foreach (SecChannel secChannel in secChannels ?? Enumerable.Empty<SecChannel>())
                root.channels.Add(ObjectCloner.DeepClone(secChannel));
            extracted.SecChannels.AddRange(root.GetAllChannels());
            return extracted;
        }

        /// <summary>
        /// Puts the objects and channels under the other configuration's root into the target object (the same
        /// instances). An object or channel whose id this configuration has already (a copy pasted beside its
        /// source, a file loaded twice) gets a new id.
        /// </summary>
        public void AddChannelsConfig(SecObject target, ChannelsConfig source)
        {
            var objectIds = new HashSet<Guid>(SecObjects.Select(o => o.Id));
            var channelIds = new HashSet<Guid>(SecChannels.Select(c => c.Id));
            foreach (SecObject secObject in source.RootSecObject.childObjects.SelectMany(Descendants))
            {
                if (objectIds.Add(secObject.Id))
                    continue;
                secObject.Id = Guid.NewGuid();
                objectIds.Add(secObject.Id);
                foreach (SecObject child in secObject.childObjects)
                    child.ParentId = secObject.Id;
            }
            foreach (SecChannel secChannel in source.RootSecObject.GetAllChannels())
            {
                if (!channelIds.Add(secChannel.Id))
                {
                    secChannel.ChangeId(Guid.NewGuid());
                    channelIds.Add(secChannel.Id);
                }
                SecChannels.Add(secChannel);
            }
            foreach (SecObject secObject in source.RootSecObject.childObjects)
                AddSecObject(target, secObject);
            target.channels.AddRange(source.RootSecObject.channels);
        }
    }

    public partial class SecObject
    {
        /// <summary>This object and every object under it, each below its parent (popping gives the deepest first).</summary>
        public Stack<SecObject> FillStackWithChildsSecObjects()
        {
            var stack = new Stack<SecObject>();
            var toVisit = new Queue<SecObject>();
            toVisit.Enqueue(this);
            while (toVisit.Count > 0)
            {
                SecObject secObject = toVisit.Dequeue();
                stack.Push(secObject);
                foreach (SecObject child in secObject.childObjects)
                    toVisit.Enqueue(child);
            }
            return stack;
        }

        /// <summary>Swaps the channel at the index with the one before it; false at the first place or outside the list.</summary>
        public bool MoveChannelUp(int index)
        {
            return Swap(channels, index - 1, index);
        }

        /// <summary>Swaps the channel at the index with the one after it; false at the last place or outside the list.</summary>
        public bool MoveChannelDown(int index)
        {
            return Swap(channels, index, index + 1);
        }

        public bool MoveObjectUp(int index)
        {
            return Swap(childObjects, index - 1, index);
        }

        public bool MoveObjectDown(int index)
        {
            return Swap(childObjects, index, index + 1);
        }

        private static bool Swap<T>(List<T> list, int first, int second)
        {
            if (first < 0 || second >= list.Count)
                return false;
            T item = list[first];
            list[first] = list[second];
            list[second] = item;
            return true;
        }
    }

    public partial class SecChannel
    {
        /// <summary>A deep copy (same id): the site editor edits copies and applies them to the channels.</summary>
        public SecChannel Clone()
        {
            return ObjectCloner.DeepClone(this);
        }

        /// <summary>The channel's new id, and its scenario actions' references to it.</summary>
        internal void ChangeId(Guid newId)
        {
            Guid oldId = Id;
            Id = newId;
            foreach (ScenarioAction action in EventHandlers.Values.SelectMany(actions => actions))
            {
                if (action.OwnerChannelId == oldId)
                    action.OwnerChannelId = newId;
                for (int i = 0; i < action.ChannelIdList.Count; i++)
                    if (action.ChannelIdList[i] == oldId)
                        action.ChannelIdList[i] = newId;
            }
        }
    }

    public partial class CommonConfig
    {
        public int UserGroupsCount => UserGroups.Count;

        /// <summary>
        /// A channel read from an older configuration (a file, the buffer) gets the device settings that a new
        /// channel has where it has none.
        /// </summary>
        public static void CheckAndUpgradeIpDeviceConfig(SecChannel secChannel)
        {
            var defaults = new SecChannel();
            if (secChannel.MainStreamSettings == null)
                secChannel.MainStreamSettings = defaults.MainStreamSettings;
            if (secChannel.AlternativeStreamSettings == null)
                secChannel.AlternativeStreamSettings = defaults.AlternativeStreamSettings;
            if (secChannel.AttachedAnalysts == null)
                secChannel.AttachedAnalysts = defaults.AttachedAnalysts;
            if (secChannel.EventHandlers == null)
                secChannel.EventHandlers = defaults.EventHandlers;
        }
    }
}
