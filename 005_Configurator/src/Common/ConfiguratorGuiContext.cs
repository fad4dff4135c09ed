using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Configurator
{
    /// <summary>The services that the configurator's older views take statically, set by the constructor before any view is made.</summary>
    internal static class ConfiguratorGuiContext
    {
        public static IArchiveEventsReader ArchiveEventsReader { get; set; }

        public static IFrameDecodingService FrameDecodingService { get; set; }

        public static ICommonConfigReader CommonConfigReader { get; set; }

        public static IRtChannelsProvider RtChannelsProvider { get; set; }

        public static ICameraService CameraService { get; set; }

        public static IBotUsersStorage BotUsersStorage { get; set; }
    }
}
