/*
 * Keeps the application's video channel groups, which Create keeps sorted by ascending Id, and
 * raises events when groups are created or removed. Removing a group also detaches it from every
 * channel that pointed to it and marks it IsRemoved, so its VideoChannels becomes empty.
 * Configuration writes one "VideoChannelGroup" child per group with its Id as an attribute.
 * Loading first clears the list, then appends groups in stored order without raising creation
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Localization;
using Dalledor.Storage;

namespace Recar2.Core
{
    public class VideoChannelGroupsCollection : IReadOnlyList<VideoChannelGroup>
    {
        private static LocalizationScope LocalizationScope { get; } =
            new LocalizationScope("Recar2.Core.VideoChannelGroupsCollection");

        internal VideoChannelGroupsCollection(Kernel kernel)
        {
            Verify.Argument.IsNotNull(kernel, nameof(kernel));

            _kernel = kernel;
            _list = new List<VideoChannelGroup>();
        }

        public VideoChannelGroup this[int index] => _list[index];

        public int Count => _list.Count;

        public event EventHandler<VideoChannelGroupEventArgs> VideoChannelGroupCreated;

        protected virtual void OnVideoChannelGroupCreated(VideoChannelGroupEventArgs e)
        {
            VideoChannelGroupCreated?.Invoke(this, e);
        }

        public event EventHandler<VideoChannelGroupEventArgs> VideoChannelGroupRemoved;

        protected virtual void OnVideoChannelGroupRemoved(VideoChannelGroupEventArgs e)
        {
            VideoChannelGroupRemoved?.Invoke(this, e);
        }
        #region Work with list

        public VideoChannelGroup Create(int preferredId = 0, string name = null)
        {
            // A positive preferred Id is used only when it is free; otherwise the smallest free
            // positive Id is taken. With Ids {1, 2, 4}, a preferred Id of 2 yields 3 and a
            // preferred Id of 7 yields 7.
            int id = ((preferredId > 0) && (!_list.Any(g => g.Id == preferredId))) ? preferredId : GenerateId();
            if (name == null)
            {
                // The default name uses a localized template, "Group {0}" when none is found,
                // formatted with the current culture; Id 3 gives "Group 3".
                name = string.Format(Locale.Current.Culture,
                    Locale.Current.GetString(LocalizationScope + "NewGroupName", "Group {0}"), id);
            }

            var group = new VideoChannelGroup(_kernel, id, name);
            var index = _list.Count;
            // The group is inserted before the first group with a larger Id. Inserting 3 into [1,
            // 2, 4] gives index 2 and the list [1, 2, 3, 4].
            for (var i = 0; i < _list.Count; ++i)
            {
                if (_list[i].Id <= id) continue;
                index = i;
                break;
            }
            _list.Insert(index, group);

            OnVideoChannelGroupCreated(new VideoChannelGroupEventArgs(group));

            return group;
        }

        /// <summary>
        /// Returns the smallest positive integer not already used as an Id; an empty list yields 1.
        /// </summary>
        private int GenerateId()
        {
            var ids = new HashSet<int>(_list.Select(g => g.Id));
            var id = 1;
            while (ids.Contains(id)) id++;
            return id;
        }

        public VideoChannelGroup FindById(int id)
        {
            // Returns null when no group has this Id.
            return _list.FirstOrDefault(g => g.Id == id);
        }

        public bool Remove(VideoChannelGroup videoChannelGroup)
        {
            // Null or foreign groups return false and leave channels untouched, with no event
            // raised.
            if (videoChannelGroup == null)
                return false;

            var index = _list.IndexOf(videoChannelGroup);
            if (index < 0)
                return false;

            // Remove from VideoChannels
            foreach (var videoChannel in _kernel.VideoChannels)
                if (ReferenceEquals(videoChannel.Group, videoChannelGroup))
                    videoChannel.Group = null;

            // Channels are detached before the group leaves the list, so handlers see a group that
            // is already out of the list, flagged as removed and without members.
            _list.RemoveAt(index);
            videoChannelGroup.IsRemoved = true;
            OnVideoChannelGroupRemoved(new VideoChannelGroupEventArgs(videoChannelGroup));

            return true;
        }

        public void Clear()
        {
            // On an empty list, channels keep their Group values and no events are raised.
            if (_list.Count == 0)
                return;

            // Remove from VideoChannels
            foreach (var videoChannel in _kernel.VideoChannels)
                videoChannel.Group = null;

            // Removes from the end so the remaining indexes stay valid. Events are raised in
            // descending list order, one per group.
            for (var i = _list.Count - 1; i >= 0; --i)
            {
                var group = _list[i];
                _list.RemoveAt(i);
                group.IsRemoved = true;
                OnVideoChannelGroupRemoved(new VideoChannelGroupEventArgs(group));
            }
        }
        #endregion Work with list

        #region Configuration

        internal void SaveConfiguration(IObjectStorageWriter writer)
        {
            Verify.Argument.IsNotNull(writer, nameof(writer));

            foreach (var group in _list)
            {
                var groupWriter = writer.BeginChildObject("VideoChannelGroup");
                // The Id goes in as an attribute and Name as a parameter; LoadConfiguration reads
                // them back in that split.
                groupWriter.WriteAttribute(nameof(VideoChannelGroup.Id), group.Id);
                group.SaveConfiguration(groupWriter);
                writer.EndChildObject(groupWriter);
            }
        }

        internal void LoadConfiguration(IObjectStorageReader reader)
        {
            Verify.Argument.IsNotNull(reader, nameof(reader));

            // Existing groups raise removal events and every channel loses its group before the
            // stored groups are read.
            Clear();

            foreach (var groupReader in reader.GetChildStorages())
            {
                // Int32.MinValue marks a missing Id, and children without one are skipped. Every
                // child storage is read, whatever its name.
                var id = groupReader.TryReadAttribute(nameof(VideoChannelGroup.Id), Int32.MinValue);
                if (id != Int32.MinValue)
                {
                    // The empty name is replaced at once by the stored Name. Loaded groups are
                    // appended in file order, so neither sorting nor Id uniqueness is enforced on
                    // this path.
                    var group = new VideoChannelGroup(_kernel, id, String.Empty);
                    group.LoadConfiguration(groupReader);
                    _list.Add(group);
                }
            }
        }

        #endregion Configuration

        public IEnumerator<VideoChannelGroup> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

        private readonly Kernel _kernel;
        private readonly List<VideoChannelGroup> _list;
    }
}
