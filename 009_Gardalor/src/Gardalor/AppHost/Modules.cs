using System;
using Gardalor.ClientServer;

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
