using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.GUI.DecodedVideo;

namespace Gardalor.GUI
{
    // The modules of the client library that the client programs (the players) add on the app host, with the
    // services that their constructors take from it.

    /// <summary>The renderer that the viewers share.</summary>
    public class RenderModule : ProductSubmodule
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<IGlobalRenderService, GlobalRenderService>();
        }
    }

    /// <summary>Decoding of the archive's frames, of a server's or of an .mcm file's.</summary>
    public class ArchiveModule : ProductSubmodule
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<IFrameDecodingService, FrameDecodingService>();
            serviceRegistrator.RegisterType<IMcmFrameDecodingService, McmFrameDecodingService>();
        }
    }

    /// <summary>
    /// The picture tools of the viewers; the programs make their frame extractors themselves, so nothing in the
    /// repository tells of a service it registers, and it registers none.
    /// </summary>
    public class ImageUtilsModule : ProductSubmodule
    {
    }

    /// <summary>What the viewers' parameters are handed besides the program's own services: frame delays and sound levels.</summary>
    public class InitParamsProvidersModule : ProductSubmodule
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<IChannelsDelayHolder, ChannelsDelayHolder>();
            serviceRegistrator.RegisterType<IChannelsSoundAmplifierService, ChannelsSoundAmplifierService>();
        }
    }

    /// <summary>
    /// The client's video services: the decoded video providers' creator, the actions' settings controls, over the configuration of the program (an
    /// empty one until the program's own configuration module replaces it).
    /// </summary>
    public class GuiModule : ProductSubmodule
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<ICommonConfigReader, CommonConfigHolder>();
            serviceRegistrator.RegisterType<IDecodedVideoProviderCreator, DecodedVideoProviderCreator>();
            serviceRegistrator.RegisterType<IActionSettingsControlFactory, ActionSettingsControlFactory>();
        }
    }

    /// <summary>The viewers' shared renderer: each viewer draws its own pictures (WPF), so it holds nothing.</summary>
    public class GlobalRenderService : IGlobalRenderService, IService
    {
    }

    /// <summary>The viewers hold no channel's frames back.</summary>
    public class ChannelsDelayHolder : IChannelsDelayHolder, IService
    {
    }

    /// <summary>The viewers play each channel's sound at its own level.</summary>
    public class ChannelsSoundAmplifierService : IChannelsSoundAmplifierService, IService
    {
    }
}
