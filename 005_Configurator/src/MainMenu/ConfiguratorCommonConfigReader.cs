/*
 * Holds a config object handed in through SetCommonConfig and returns it as is. ConfigExists turns
 * true once a non-null config is set, and neither change event is raised by this class.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Gardalor;
using Gardalor.Config;

namespace Configurator.MainMenu
{
    internal class ConfiguratorCommonConfigReader : ICommonConfigReader, IService
    {
        private CommonConfig _config;

        #region ICommonConfigReader

        public event Action ConfigOnServerChangedCritical;
        public event Action ConfigOnServerChanged;

        public bool ConfigExists => _config != null;

        public void SetCommonConfig(CommonConfig config)
        {
            _config = config;
        }

        public CommonConfig GetCommonConfig()
        {
            return _config;
        }

        #endregion
    }
}
