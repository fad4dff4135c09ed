using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Services;

namespace Gardalor.GUI
{
    // The modules of the client library that the local archive player (064) adds on the app host besides GuiModule,
    // with the services that its constructor takes from them.

    /// <summary>The servers of the system as the client reads them from its configuration.</summary>
    public class ServerDataLoaderModule : ProductSubmodule
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<IMultiServerConfigReader, MultiServerConfigReader>();
        }
    }

    /// <summary>The client's video sessions: the decoding of their frames and the viewers' shared renderer.</summary>
    public class AvSessionClientModule : ProductSubmodule
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<IFrameDecodingService, FrameDecodingService>();
            serviceRegistrator.RegisterType<IGlobalRenderService, GlobalRenderService>();
        }
    }

    /// <summary>What the client hands its plug-ins: its tool set and the reader of the archived events.</summary>
    public class ApiClientModule : ProductSubmodule
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<IChannelToServerInfoProviderFactory, ChannelToServerInfoProviderFactory>();
            serviceRegistrator.RegisterType<IArchiveEventsReader, ServerArchiveEventsReader>();
            serviceRegistrator.RegisterType<IImageResizer, ImageResizer>();
            serviceRegistrator.RegisterType<IPluginClientToolSet, PluginClientToolSet>();
        }
    }

    /// <summary>The API that a client program serves to others; nothing in the repository names a service of it.</summary>
    public class ApiServerModule : ProductSubmodule
    {
    }

    /// <summary>The program's usage statistics: each event is written to the program's log.</summary>
    public static class AppStatistics
    {
        public static void RegisterEvent(string eventName)
        {
            Logger.LogInfo("Statistics event: " + eventName);
        }
    }
}
