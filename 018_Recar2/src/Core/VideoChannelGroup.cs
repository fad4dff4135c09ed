/*
 * Models a named group of video channels. The group does not hold its members: they are derived
 * each time by filtering the container's channels whose Group is this instance. Renaming raises
 * NameChanged only when the value differs, and null names are rejected. Once the owning collection
 * sets IsRemoved, the group reports no channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Storage;

namespace Recar2.Core
{
    public class VideoChannelGroup
    {
        internal VideoChannelGroup(IVideoChannelContainer kernel, int id, string name)
        {
            Verify.Argument.IsNotNull(kernel, nameof(kernel));
            Verify.Argument.IsNotNull(name, nameof(name));

            Kernel = kernel;
            Id = id;
            _name = name;
        }

        internal IVideoChannelContainer Kernel { get; }

        public int Id { get; }
        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                Verify.Argument.IsNotNull(value, nameof(value));

                if (_name != value)
                {
                    _name = value;
                    OnNameChanged(EventArgs.Empty);
                }
            }
        }

        public bool IsRemoved { get; internal set; }

        public event EventHandler NameChanged;

        protected virtual void OnNameChanged(EventArgs args)
        {
            NameChanged?.Invoke(this, args);
        }
        #region Work with list

        /// <summary>
        /// Matching is by reference, so another group object with the same Id does not match. Each
        /// enumeration re-runs the query against Kernel.VideoChannels.
        /// </summary>
        public IEnumerable<IVideoChannel> VideoChannels =>
            (IsRemoved)
            ? Enumerable.Empty<VideoChannel>()
            : Kernel.VideoChannels.Where(c => ReferenceEquals(c.Group, this));

        #endregion Work with list

        internal void SaveConfiguration(IObjectStorageWriter writer)
        {
            Verify.Argument.IsNotNull(writer, nameof(writer));

            // Only Name is written here; the Id is written as an attribute by
            // VideoChannelGroupsCollection.SaveConfiguration.
            writer.WriteParameter(nameof(Name), Name);
        }

        internal void LoadConfiguration(IObjectStorageReader reader)
        {
            Verify.Argument.IsNotNull(reader, nameof(reader));

            // Goes through the Name setter, so a missing value fails the null check and a changed
            // name raises NameChanged.
            Name = reader.ReadParameter<string>(nameof(Name));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
