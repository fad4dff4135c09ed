/*
 * Gives a read-only summary of general settings for a group of SecChannel objects. Stream formats,
 * the alternative-stream flag and the license flag are fixed values. The rotation modes and
 * IsConfigured are derived from the channels on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
    internal class MultiChannelGeneralSettings : IChannelGeneralSettings
    {
        public MultiChannelGeneralSettings(List<SecChannel> secChannels)
        {
            SecChannels = secChannels;
            IsAlternativeStreamActive = true;
            MainStreamFormat = VideoStreamFormats.NotSelected;
            AltStreamFormat = VideoStreamFormats.NotSelected;
        }

        public List<SecChannel> SecChannels { get; }

        public VideoStreamFormats MainStreamFormat { get; }

        public VideoStreamFormats AltStreamFormat { get; }

        public Guid DevTypeId
        {
            // Returns a fresh Guid on each read, so two reads differ.
            get { return Guid.NewGuid(); }
        }

        public bool IsAlternativeStreamActive { get; }

        /// <summary>The group's rotation of a stream: the channels' one when all have the same, else none.</summary>
        public RotationModes MainStreamRotationMode
        {
            // With an empty list the distinct count is 0, so None is returned and SecChannels[0]
            // is not read.
            get { return SecChannels.Select(c => c.MainStreamRotationMode).Distinct().Count() == 1 ? SecChannels[0].MainStreamRotationMode : RotationModes.None; }
        }

        public RotationModes AltStreamRotationMode
        {
            get { return SecChannels.Select(c => c.AltStreamRotationMode).Distinct().Count() == 1 ? SecChannels[0].AltStreamRotationMode : RotationModes.None; }
        }

        public bool IsSpecialRecorderLicenseActive
        {
            get { return false; }
        }

        public bool IsConfigured
        {
            // All is true for an empty list, so a group with no channels reports configured.
            get { return SecChannels.All(c => c.DevTypeId != Guid.Empty && !string.IsNullOrEmpty(c.AddressPoint)); }
        }


        public Guid Id
        {
            get
            {
                return Guid.NewGuid();
            }
        }

        public int GetAllChannelsCount()
        {
            return SecChannels.Count;
        }


        public int GetCountOfChannelsWithNarrowActive()
        {
            return SecChannels.Count(channel => channel.IsNarrow);
        }
    }
}
