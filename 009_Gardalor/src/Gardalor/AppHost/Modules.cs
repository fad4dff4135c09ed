using System;
using Gardalor.ClientServer;
using Gardalor.Config;

namespace Gardalor.Config
{
    /// <summary>
    /// The configuration module of a program: its ICommonConfigReader (TReader, the program's source of the
    /// CommonConfig) and the readers over it: IAuthorizator, IChannelsConfigReader and IGeneralConfigParamsReader
    /// (one Authorizator).
    /// </summary>
    public class CommonConfigModule<TReader> : ProductSubmodule where TReader : ICommonConfigReader
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<ICommonConfigReader, TReader>();
            serviceRegistrator.RegisterType<IAuthorizator, Authorizator>();
            serviceRegistrator.RegisterType<IChannelsConfigReader, Authorizator>();
            serviceRegistrator.RegisterType<IGeneralConfigParamsReader, Authorizator>();
        }
    }
}

namespace Gardalor.Config.ConfigProviding
{
    /// <summary>A request from a server to its gateway: the configuration changed, read the new one.</summary>
    [Serializable]
    public class GatewayApplyCommonConfigRequest : ServerRequest
    {
        public GatewayApplyCommonConfigRequest(string serverUrl)
            : base(serverUrl)
        {
        }
    }
}

namespace Gardalor
{
    /// <summary>The IP devices of a program that drives cameras itself; a program that takes its video from servers (the gateway) registers none.</summary>
    public class LightIpDevicesModule : ProductSubmodule
    {
    }

    /// <summary>The archive services of a program: the state of the system's archives.</summary>
    public class StorageModule : ProductSubmodule
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<Gardalor.ConfigProviding.Requests.Server.ArchiveInfo.IArchiveInfoService,
                Gardalor.ConfigProviding.Requests.Server.ArchiveInfo.ArchiveInfoService>();
        }
    }

    /// <summary>Access to video kept by servers: frame decoding, the servers' archives, the request validator.</summary>
    public class VideoAccessModule : ProductSubmodule
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<IFrameDecodingService, FrameDecodingService>();
            serviceRegistrator.RegisterType<Gardalor.Archiving.IArchiveFramesReceiverFabric, Gardalor.Archiving.ArchiveFramesReceiverFabric>();
            serviceRegistrator.RegisterType<Gardalor.Archiving.IArchiveFramesReceiverFabricS, Gardalor.Archiving.ArchiveFramesReceiverFabric>();
            serviceRegistrator.RegisterType<IRequestValidator, RequestValidator>();
        }
    }

    /// <summary>The system of several servers: which server serves a channel, the servers of the configuration.</summary>
    public class EnterpriseModule : ProductSubmodule
    {
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            serviceRegistrator.RegisterType<Gardalor.Config.ConfigProviding.IServerForChannelResolver, Gardalor.ConfigAcquiring.ChannelsConfigReader>();
            serviceRegistrator.RegisterType<IMultiServerConfigReader, MultiServerConfigReader>();
        }
    }
}

namespace MelneDorSDK.CaptureDevice
{
    using Gardalor;

    /// <summary>The capture boards of a program that records analog video itself; a program that takes its video from servers registers none.</summary>
    public class VideoCaptureDevicesModule : ProductSubmodule
    {
    }
}
