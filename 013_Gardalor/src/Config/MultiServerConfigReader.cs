using System;

namespace Gardalor.Config
{
    /// <summary>Reads the servers of the configuration.</summary>
    public interface IMultiServerConfigReader
    {
        /// <summary>The name of the server, or null when the configuration has no such server.</summary>
        string GetServerName(Guid serverId);
    }

    public class MultiServerConfigReader : IMultiServerConfigReader
    {
        private readonly ICommonConfigReader _commonConfigReader;

        public MultiServerConfigReader(ICommonConfigReader commonConfigReader)
        {
            if (commonConfigReader == null)
                throw new ArgumentNullException("commonConfigReader");
            _commonConfigReader = commonConfigReader;
        }

        public string GetServerName(Guid serverId)
        {
            var config = _commonConfigReader.GetCommonConfig();
            var server = config == null ? null : config.GetServer(serverId);
            return server == null ? null : server.Name;
        }
    }
}
