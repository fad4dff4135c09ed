/*
 * Bundles the plugin tool set, a remote car-database provider and a car-database presenter for one
 * channel. Create builds the provider first, because the presenter is obtained with that provider.
 */
using System;
using Gardalor;
using PlateRecognition.Client.CarDatabase;

namespace PlateRecognition.Client.Common
{
    class CarContext : ICarContext
    {
        /// <summary>
        /// An empty channel id lets the provider pick a default channel itself.
        /// </summary>
        public static ICarContext Create(IPluginClientToolSet pluginToolSet, Guid channelIdOrEmpty) 
        {
            var carDatabaseRemoteProvider = CarDatabaseRemoteProvider.Create(pluginToolSet, channelIdOrEmpty);
            var carDatabasePresenter = CarDatabasePresenter.GetService(pluginToolSet, carDatabaseRemoteProvider);
            return new CarContext(pluginToolSet, carDatabaseRemoteProvider, carDatabasePresenter);
        }

        private CarContext(IPluginClientToolSet pluginToolSet,
            ICarDatabaseRemoteProvider remoteProvider, ICarDatabasePresenter databasePresenter)
        {
            PluginToolSet = pluginToolSet;
            RemoteProvider = remoteProvider;
            DatabasePresenter = databasePresenter;
        }

        public IPluginClientToolSet PluginToolSet { get; }
        public ICarDatabaseRemoteProvider RemoteProvider { get; }  
        public ICarDatabasePresenter DatabasePresenter { get; }

    }
}
