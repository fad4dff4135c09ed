/*
 * Defines the Sensor and Relay element kinds, and a static class whose four public fields hold
 * service references as process-wide shared state.
 */
using Gardalor.Config;
using System;
using System.Windows;


namespace Configurator.TabPlans
{
    public enum ElementTypeToAdjust
    {
        Sensor,
        Relay
    }


    /// <summary>
    /// These fields stay null until something assigns them, so readers must check before use.
    /// </summary>
    [Obsolete("НЕ ИСПОЛЬЗОВАТЬ! необходим только для открытия планов из тепловых карт (плагина)")]
    public static class PlansEditorForHeatmapKostyl
    {
        public static Gardalor.GUI.DecodedVideo.IDecodedVideoProviderCreator DecodedVideoProviderCreator;
        public static Gardalor.Config.IChannelsConfigReader ChannelsConfigReader;
        public static Gardalor.RealTimeFrameProviding.IRtChannelsProvider RtChannelsProvider;
        public static Gardalor.IPluginClientToolSet PluginClientTool;
    }
}
