/*
 * Migrates channel settings in place, in two passes over the same channels. The first pass strips
 * built-in motion-detector plugins from each channel's attached analysts; the second moves
 * channels still on an older motion-detection mode to MdConfigModes.All with a single default
 * zone. Plugin ids are collected once from the PluginManager singleton and reused for every
 * channel. Failures in the plugin lookup and in the mode pass are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Configurator.Common;
using GUISDK;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.MainMenu
{
    /// <summary>
    /// Отвечает за обновление устаревших параметров конфигурации каналов
    /// </summary>
    internal static class ConfigUpdater
    {
        /// <summary>
        /// The sequence must be enumerable twice, because each pass iterates it separately.
        /// </summary>
        public static void UpdateConfig(IEnumerable<SecChannel> channels)
        {
            UpdatePluginsIfNeeded(channels);
            UpdateMdConfigModeAndZonesIfNeeded(channels);
        }

        #region Private

        private static List<Guid> GetInternalMotionDetectorPluginIdentifiers()
        {
            List<PluginDefinition> pluginDefs = new List<PluginDefinition>();

            try
            {
                // Takes the motion-detect plugins not also listed as client plugins, then adds
                // every client plugin, so a plugin present in both maps is counted once.
                pluginDefs = PluginManager.GetInstance().AvailableMotionDetectPlugins.Values
                    .Where(plugDef => !PluginManager.GetInstance().AvailableClientPlugins.ContainsKey(plugDef.PluginDescription.GUID))
                    .ToList();

                pluginDefs.AddRange(PluginManager.GetInstance().AvailableClientPlugins.Values);
            }
            catch (System.Exception e)
            {
                // If the lookup throws partway, whatever was collected so far (possibly nothing)
                // is still used, so fewer analysts, or none, get removed.
                e.WriteRtLog("Failed to get plugin definition by identifier");
            }

            var ids = new List<Guid>();

            foreach (var definition in pluginDefs)
            {
                var id = definition.PluginDescription.GUID;

                // Ids in AnalyticsNotRequiredMcMotionDetector are kept off the list, so those
                // plugins stay attached.
                if (AnalyticsMapHelper.AnalyticsNotRequiredMcMotionDetector.Contains(id))
                {
                    continue;
                }
                ids.Add(id);
            }

            return ids;
        }

        private static void UpdateActivePluginsForChannel(SecChannel secChannel, List<Guid> pluginDefinitions)
        {
            // A channel is skipped when camera motion detection is off but the motion detector is
            // enabled; in every other combination the listed plugins are removed.
            if (!secChannel.IsCamMDEnabled && secChannel.IsMotionDetectorEnabled)
            {
                return;
            }

            // Matches are copied first so that AttachedAnalysts is not modified while it is being
            // enumerated.
            var guids = new List<Guid>();

            guids.AddRange(secChannel.AttachedAnalysts.Where(pluginDefinitions.Contains));
            foreach (var guid in guids)
            {
                secChannel.AttachedAnalysts.Remove(guid);
            }
        }

        /// <summary>
        /// Отключает на каждом канале встроенные плагины детекции движения
        /// </summary>
        private static void UpdatePluginsIfNeeded(IEnumerable<SecChannel> channels)
        {
            var pluginDefinitions = GetInternalMotionDetectorPluginIdentifiers();

            foreach (var channel in channels)
            {
                UpdateActivePluginsForChannel(channel, pluginDefinitions);
            }
        }

        /// <summary>
        /// Переводит старый режим детекции движения в опитимизированный режим Все
        /// </summary>
        private static void UpdateMdConfigModeAndZonesIfNeeded(IEnumerable<SecChannel> channels)
        {
            // One try covers the whole loop, so an exception stops the pass at that channel, and
            // channels already converted keep their changes.
            try
            {
                foreach (var channel in channels)
                {
                    // Channels already in All mode are left untouched, so running the update again
                    // changes nothing for them.
                    if (channel.MdConfigMode == MdConfigModes.All)
                    {
                        continue;
                    }

                    channel.MdConfigMode = MdConfigModes.All;
                    channel.IsUseAnalyzeTemp = false;

                    // The two H264 PVT formats switch analysis to I-frames only; any other main
                    // stream format uses the optimized analysis instead.
                    bool isOnlyIFrameSet =
                        channel.MainStreamSettings.StreamFormat == VideoStreamFormats.H264_CBH_PVT
                        || channel.MainStreamSettings.StreamFormat == VideoStreamFormats.H264_CBR_PVT;

                    channel.UseOnlyIFrame = isOnlyIFrameSet;
                    channel.IsUseOprimizedAnalyzeTemp = !isOnlyIFrameSet;
                    // ToList takes a snapshot of the zones, so RemoveZone does not alter the
                    // collection being iterated.
                    foreach (var zone in channel.Zones.ToList())
                    {
                        channel.RemoveZone(zone);
                    }

                    // The old zones are replaced by a single zone with the localized default name
                    // and the channel's minimum object size.
                    var zoneBase = new ZoneBase { Name = Strings.Common.Config.SecChannel.DefaultZoneName };
                    var zoneDef = MDZoneDef.CreateFromZoneBase(zoneBase);
                    zoneDef.MinObjHeight = channel.MinObjHeight;
                    zoneDef.MinObjWidth = channel.MinObjWidth;

                    channel.AddZone(zoneDef);
                }
            }
            catch (Exception e)
            {
                e.WriteRtLog("Fail to update old motion detection params on channels");
            }
        }

        #endregion
    }
}
