/*
 * Supplies the common config to readers of ICommonConfigReader by taking it from the running
 * configurator main object, if one exists.
 */
using System;
using Gardalor;
using Gardalor.Config;

namespace Configurator
{
    internal class ConfiguratorCommonConfigReader : ICommonConfigReader, IService
    {
        public bool ConfigExists
        {
            get
            {
                return GetCommonConfig() != null;
            }
        }

        public CommonConfig GetCommonConfig()
        {
            // Before the main object exists the result is null, and ConfigExists reports false.
            if(ConfiguratorMain.GetConfiguratorMain == null)
            {
                return null;
            }
            return ConfiguratorMain.GetConfiguratorMain.CommonConfig;
        }

        public event Action ConfigOnServerChangedCritical;
        public event Action ConfigOnServerChanged;
    }
}
