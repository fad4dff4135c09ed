/*
 * Archive viewer parameters for MCM playback. Setting a channel id also walks the tree of security
 * objects given to the constructor and sets ChDef from the matching channel description. The
 * overrides turn off the device archive and export. They report no user name or device type, and
 * take playback speeds from McmPlayerConfig.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;

namespace CalviRa
{
    class McmArchiveViewerInitParams : ArchiveViewerInitParams
    {
        private readonly ISecObjectDescription _rootSecObjectDescription;

        public McmArchiveViewerInitParams(ISecObjectDescription rootSecObjectDescription)
        {
            _rootSecObjectDescription = rootSecObjectDescription;
        }

        public override void SetChannelId(Guid channelId)
        {
            base.SetChannelId(channelId);

            // The root may be null if the constructor got null; the walk then fails when it reads
            // Channels.
            RecursiveFindSecChannel(_rootSecObjectDescription, channelId);
        }

        /// <summary>
        /// Depth-first search. The return ends the search only at the current level. The child loop
        /// of the caller still visits the remaining branches, so a later match replaces ChDef. When
        /// no channel matches, ChDef is left as it was.
        /// </summary>
        private void RecursiveFindSecChannel(ISecObjectDescription rootSecObjectDescription, Guid channelId)
        {
            foreach (var channel in rootSecObjectDescription.Channels)
            {
                if (channel.Id == channelId)
                {
                    ChDef = channel.ConstructSecChannel();
                    return;
                }
            }

            foreach (var childSecObject in rootSecObjectDescription.ChildObject)
            {
                RecursiveFindSecChannel(childSecObject, channelId);
            }
        }

        public override bool CanUseDeviceArchive => false;

        public override List<double> PlaybackSpeedsList => McmPlayerConfig.PlaybackSpeedsList;

        public override Guid DevTypeId => Guid.Empty;

        public override string UserName => string.Empty;

        public override bool IsArchiveDisabled => false;

        public override IArchiveExportable ArchiveExportable => null;
    }
}
