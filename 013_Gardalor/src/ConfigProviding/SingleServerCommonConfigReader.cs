using Gardalor.Config;

namespace Gardalor.ConfigProviding
{
    /// <summary>The configuration that a server keeps of its own, as the readers of the whole system's configuration ask it.</summary>
    public class SingleServerCommonConfigReader : ICommonConfigReader
    {
        private readonly ISingleServerConfigReader _reader;

        public SingleServerCommonConfigReader(ISingleServerConfigReader reader)
        {
            _reader = reader;
        }

        public CommonConfig GetCommonConfig()
        {
            var config = _reader.TryGetSingleServerConfig();
            return config == null ? null : config.Config;
        }
    }
}
