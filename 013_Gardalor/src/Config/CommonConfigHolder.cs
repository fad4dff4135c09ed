namespace Gardalor.Config
{
    /// <summary>Holds the configuration that a program works with (a program without a server: the one it made itself).</summary>
    public class CommonConfigHolder : ICommonConfigReader, IService
    {
        /// <summary>A holder of an empty configuration: no channels, no users.</summary>
        public static readonly CommonConfigHolder EmptyConfigHolder = new CommonConfigHolder();

        private volatile CommonConfig _config;

        public CommonConfigHolder()
            : this(new CommonConfig())
        {
        }

        public CommonConfigHolder(CommonConfig config)
        {
            _config = config;
        }

        public CommonConfig GetCommonConfig()
        {
            return _config;
        }

        public void SetCommonConfig(CommonConfig config)
        {
            _config = config;
        }
    }
}
