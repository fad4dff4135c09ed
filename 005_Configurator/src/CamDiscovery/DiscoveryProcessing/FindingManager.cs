/*
 * Gathers the device finders offered by every registered device type's discovery kit, then starts
 * or stops all of them together. The constructor walks the plugin registry once and keeps one
 * finder per finder type, so a finder type supplied by several kits runs only once. StartDiscovery
 * and StopDiscovery each launch one background task per finder. That task attaches or detaches the
 * found-device handler and then starts or stops the search. Neither method waits for its tasks,
 * and a failure in one finder is reported without affecting the others.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.IpDevices.Discovery;
using Gardalor.IpDevices.Registration;

namespace Configurator.CamDiscovery.DiscoveryProcessing
{
    internal class FindingManager
    {
        #region Consts
        private const string FinderInfoLoggerName = "CamDiscoveryFinders";
        #endregion
        #region Vars

        /// <summary>
        /// Коллекция сканеров.[CameraFinderType -> DeviceFinder]
        /// </summary>
        private readonly Dictionary<Type, IDeviceFinder> _deviceFinders = new Dictionary<Type, IDeviceFinder>();

        /// <summary>
        /// Данный делегат, будет вызыватся для каждой вновь обнаруженной камеры.
        /// </summary>
        private readonly EventHandler<DeviceFoundArgs> _deviceFoundDelegate;

        private readonly IMcLogger _finderInfoLogger;

        #endregion

        #region Ctor
        /// <summary>
        /// The handler is only stored here; it is attached to each finder when StartDiscovery runs.
        /// </summary>
        public FindingManager(EventHandler<DeviceFoundArgs> deviceFoundDelegate)
        {
            _finderInfoLogger = Logger.CreateLogger(FinderInfoLoggerName);
            _deviceFoundDelegate = deviceFoundDelegate;
            //Fill Discovery servers
            foreach (var registerInfo in PluginManager.GetInstance().DeviceTypes.Values)
            {
                if (registerInfo.GetDiscoveryKit != null)
                {
                    var kit = registerInfo.GetDiscoveryKit();
                    if (kit != null)
                    {
                        foreach (DiscoveryToolsContainer tool in kit.GetTools())
                        {
                            // Finders are keyed by their runtime type; when two kits supply the
                            // same type, the first one met is kept and the later instance is never
                            // started.
                            if (!_deviceFinders.ContainsKey(tool.Finder.GetType()))
                            {
                                _deviceFinders.Add(tool.Finder.GetType(), tool.Finder);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Methods

        public void StartDiscovery()
        {
            //start async
            foreach (var finderContainer in _deviceFinders)
            {
                // Each task closes over its own copy of the dictionary entry.
                var finder = finderContainer;
                var discoveryTask = new Task(() =>
                {
                    try
                    {
                        // The handler is attached before StartSearch, so devices reported as soon
                        // as the search begins still reach the caller.
                        finder.Value.DeviceFound += _deviceFoundDelegate;
                        finder.Value.StartSearch();

                        _finderInfoLogger.LogDebug(string.Format("{0} started successfully", finder.Value.Name));
                    }
                    catch (Exception ex)
                    {
                        ex.ShowErrorMessage(string.Format("Ошибка при запуске сканнера: {0}",
                            finder.Value.Name));
                    }
                });
                // Tasks are started and not awaited, so finders start concurrently and the method
                // returns before any of them has finished starting.
                discoveryTask.Start();
            }
        }

        public void StopDiscovery()
        {
            //start async
            foreach (var finderContainer in _deviceFinders)
            {
                var finder = finderContainer;
                var discoveryTask = new Task(() =>
                {
                    try
                    {
                        // Detaching first means reports raised while the finder shuts down no
                        // longer reach the handler.
                        finder.Value.DeviceFound -= _deviceFoundDelegate;
                        finder.Value.StopSearch();

                        _finderInfoLogger.LogDebug(string.Format("{0} stopped successfully", finder.Value.Name));
                    }
                    catch (Exception ex)
                    {
                        ex.ShowErrorMessage(string.Format("Ошибка при остановке сканнера: {0}",
                            finder.Value.Name));
                    }
                });
                discoveryTask.Start();
            }
        }
        #endregion
    }
}
