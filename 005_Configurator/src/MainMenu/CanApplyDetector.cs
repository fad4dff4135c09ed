/*
 * On each CheckConfigIsActual call, compares the config being shown with the storage's latest
 * revision and reports a mismatch as either a local or a remote change through events. It also
 * tracks whether the storage can be reached, raising StorageAvailabilityChanged only when that
 * state flips. The owner must call UpdateCommonConfig after loading a new config, otherwise every
 * later check reports a change again.
 */
using Gardalor;
using System;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.ClientServer;
using Configurator.Common;
using GUISDK.Helpers;

namespace Configurator.MainMenu
{
    /// <summary>
    /// Класс проверяющий, что отображаемый в данный момент конфиг не является устаревшим
    /// </summary>
    internal class CanApplyDetector
    {
        #region Fields

        private readonly IAdvancedConfigProvider _configProvider;

        private bool _storageIsNotAvailable;
        private CommonConfig _currentCommonConfig;

        /// <summary>
        /// Once set, nothing in this class clears it, so every later mismatch is reported as a
        /// local change.
        /// </summary>
        private bool _configWasChangedLocally;

        #endregion

        #region .ctor

        public CanApplyDetector(CommonConfig commonConfig, IAdvancedConfigProvider configProvider)
        {
            _currentCommonConfig = commonConfig;
            _configProvider = configProvider;
            _storageIsNotAvailable = false;
        }

        #endregion

        #region Events

        public event Action ConfigChangedRemotely;
        public event Action ConfigChangedLocally;
        public event Action<bool> StorageAvailabilityChanged;

        #endregion

        #region Public methods

        public void SetConfigWasChangedLocally()
        {
            _configWasChangedLocally = true;
        }

        /// <summary>
        /// Обновляет текущий конфиг
        /// </summary>
        public void UpdateCommonConfig(CommonConfig value)
        {
            _currentCommonConfig = value;
        }

        /// <summary>
        /// Проверяет является ли отображаемый конфиг устаревшим
        /// </summary>
        public void CheckConfigIsActual()
        {
            try
            {
                CommonConfigInfo configInfo = _configProvider.GetStorageConfigInfo();

                // A successful fetch means the storage is reachable; this raises
                // StorageAvailabilityChanged(false) only if the storage was previously marked
                // unavailable.
                CheckIsStorageNotAvailable(false);

                // A different revision id or a different timestamp is enough to count as outdated,
                // and the events fire on each call for as long as the difference lasts.
                if (_currentCommonConfig.RevId != configInfo.RevId || _currentCommonConfig.TimeStamp != configInfo.TimeStamp)
                {
                    if (_configWasChangedLocally)
                    {
                        ConfigChangedLocally?.Invoke();
                    }
                    else
                    {
                        ConfigChangedRemotely?.Invoke();                       
                    }
                }
            }
            catch (ConfigProviderServConnException)
            {
                // Only a server-connection failure marks the storage unavailable; other exceptions
                // are just logged and leave the availability state unchanged.
                CheckIsStorageNotAvailable(true);
            }
            catch (Exception e)
            {
                e.WriteRtLog("error while get _current CommonConfig");
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Edge-triggered: the event fires with the new value only when it changes. For example, it
        /// fires once on the first failure and then stays silent through repeated failures.
        /// </summary>
        private void CheckIsStorageNotAvailable(bool value)
        {
            if (_storageIsNotAvailable != value)
            {
                _storageIsNotAvailable = value;
                StorageAvailabilityChanged?.Invoke(value);
            }
        }

        #endregion
    }
}
