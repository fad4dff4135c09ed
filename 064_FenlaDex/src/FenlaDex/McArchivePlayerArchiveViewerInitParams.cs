/*
 * Archive viewer init params that find a channel definition in a tree of security object
 * descriptions. SetChannelId searches the tree for the matching id, while SetSecChannel sets the
 * definition directly. The overridden properties then report that definition, with archive
 * enabled, sound receiving on, and screenshots and export off.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;

namespace FenlaDex
{
    class McArchivePlayerArchiveViewerInitParams : ArchiveViewerInitParams
    {
        private readonly ISecObjectDescription _rootSecObjectDescription;

        public McArchivePlayerArchiveViewerInitParams(ISecObjectDescription rootSecObjectDescription)
        {
            _rootSecObjectDescription = rootSecObjectDescription;
        }

        public override void SetChannelId(Guid channelId)
        {
            base.SetChannelId(channelId);
            RecursiveFindSecChannel(_rootSecObjectDescription, channelId);
        }

        /// <summary>
        /// Checks this node's channels before recursing into its children. The return only leaves
        /// the current level, so a match in a later branch overwrites an earlier one, and with no
        /// match ChDef keeps its previous value.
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

            foreach (ISecObjectDescription child in rootSecObjectDescription.ChildObject)
            {
                RecursiveFindSecChannel(child, channelId);
            }
        }

        public void SetSecChannel(SecChannel chDef)
        {
            ChDef = chDef;
        }

        public override SecChannel SecChannel { get { return ChDef; } }

        public override bool IsArchiveDisabled { get { return false; } }

        public override bool IsScreenshotEnable { get { return false; } }

        public override bool IsSoundReceivingEnabled { get { return true; } }

        public override bool ArchiveExportAvailable { get { return false; } }

        /// <summary>
        /// Reads ChDef directly, so SetSecChannel or SetChannelId with a matching id must have set
        /// it first.
        /// </summary>
        public override string ChannelName { get { return ChDef.Name; } }
    }
}
