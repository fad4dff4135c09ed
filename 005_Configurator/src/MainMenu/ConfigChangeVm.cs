/*
 * Holds the flags a view binds to when the configuration differs from what is shown. There is one
 * flag per configuration stage, plus not-actual, changed-locally, storage-unavailable and
 * small-size flags. Values are read and written through BaseViewModel's NotifyPropertyGet and
 * NotifyPropertySet, keyed by the property expression. Setting IsConfigNotActual or
 * WasConfigChangedLocally to true raises ApplyIsBlocked(true). IsStorageNotAvailable raises
 * StorageIsBlocked with its new value, but only when the value actually changes.
 */
using System;
using System.Linq.Expressions;
using Configurator.TabAutomation;
using GUISDK.Helpers;

namespace Configurator.MainMenu
{
    /// <summary>
    /// Отвечает за оповещение пользователя, об изменении конфигурации на другой рабочей станции
    /// </summary>
    internal class ConfigChangeVm : BaseViewModel
    {
        /// <summary>
        /// Stage flags have private setters, so NotifySettingsChanged is the only way to change
        /// them.
        /// </summary>
        public bool AutomationSettingsAreDifferent
        {
            get
            {
                return NotifyPropertyGet(() => AutomationSettingsAreDifferent);
            }
            private set
            {
                NotifyPropertySet(() => AutomationSettingsAreDifferent, value);
            }
        }

        public bool ProfilesSettingsAreDifferent
        {
            get
            {
                return NotifyPropertyGet(() => ProfilesSettingsAreDifferent);
            }
            private set
            {
                NotifyPropertySet(() => ProfilesSettingsAreDifferent, value);
            }
        }

        public bool ChannelSettingsAreDifferent
        {
            get
            {
                return NotifyPropertyGet(() => ChannelSettingsAreDifferent);
            }
            private set
            {
                NotifyPropertySet(() => ChannelSettingsAreDifferent, value);
            }
        }

        public bool ServerSettingsAreDifferent
        {
            get
            {
                return NotifyPropertyGet(() => ServerSettingsAreDifferent);
            }
            private set
            {
                NotifyPropertySet(() => ServerSettingsAreDifferent, value);
            }
        }

        public bool PlanSettingsAreDifferent
        {
            get
            {
                return NotifyPropertyGet(() => PlanSettingsAreDifferent);
            }
            private set
            {
                NotifyPropertySet(() => PlanSettingsAreDifferent, value);
            }
        }

        public bool UserSettingsAreDifferent
        {
            get
            {
                return NotifyPropertyGet(() => UserSettingsAreDifferent);
            }
            private set
            {
                NotifyPropertySet(() => UserSettingsAreDifferent, value);
            }
        }

        /// <summary>
        /// Only a true assignment raises ApplyIsBlocked. It does so on every such assignment, even
        /// when the flag was already true, and setting false raises nothing.
        /// </summary>
        public bool IsConfigNotActual
        {
            get { return NotifyPropertyGet(() => IsConfigNotActual); }
            set
            {
                NotifyPropertySet(() => IsConfigNotActual, value);
                if (value)
                {
                    ApplyIsBlocked?.Invoke(true);
                }
            }
        }

        public bool IsSmallSize
        {
            get
            {
                return NotifyPropertyGet(() => IsSmallSize);
            }
            set
            {
                NotifyPropertySet(() => IsSmallSize, value);
            }
        }

        /// <summary>
        /// Follows the same blocking rule as IsConfigNotActual: true raises ApplyIsBlocked(true)
        /// and false raises nothing.
        /// </summary>
        public bool WasConfigChangedLocally
        {
            get
            {
                return NotifyPropertyGet(() => WasConfigChangedLocally);
            }
            set
            {
                NotifyPropertySet(() => WasConfigChangedLocally, value);
                if (value)
                {
                    ApplyIsBlocked?.Invoke(true);
                }
            }
        }

        public bool IsStorageNotAvailable
        {
            get
            {
                return NotifyPropertyGet(() => IsStorageNotAvailable);
            }
            set
            {
                // Ignores repeated values so that StorageIsBlocked fires only on transitions.
                // Starting from false, the sequence true, true, false raises it twice.
                if (IsStorageNotAvailable == value)
                {
                    return;
                }

                NotifyPropertySet(() => IsStorageNotAvailable, value);
                StorageIsBlocked?.Invoke(value);
            }
        }

        /// <summary>
        /// Отображает флаг, что произошли изменения на переданном этапе конфигурации
        /// </summary>
        public void NotifySettingsChanged(ConfigStages stage, bool isSettingChanged)
        {
            // Stages without a case here, such as NoRights, are ignored and change no flag.
            switch (stage)
            {
                case ConfigStages.ChannelsConfiguration:
                    ChannelSettingsAreDifferent = isSettingChanged;
                    break;
                case ConfigStages.ServersConfiguration:
                    ServerSettingsAreDifferent = isSettingChanged;
                    break;
                case ConfigStages.Permissions:
                    UserSettingsAreDifferent = isSettingChanged;
                    break;
                case ConfigStages.Plans:
                    PlanSettingsAreDifferent = isSettingChanged;
                    break;
                case ConfigStages.ProfilesGridTours:
                    ProfilesSettingsAreDifferent = isSettingChanged;
                    break;
                case ConfigStages.Automation:
                    AutomationSettingsAreDifferent = isSettingChanged;
                    break;
            }
        }

        /// <summary>
        /// This class raises ApplyIsBlocked only with true, never with false.
        /// </summary>
        public event Action<bool> ApplyIsBlocked;
        public event Action<bool> StorageIsBlocked;

        /// <summary>
        /// Only ever sets the flag to true; nothing here resets it.
        /// </summary>
        public void NotifyActualityConfigChanged()
        {
            IsConfigNotActual = true;
        }

        public void NotifyConfigChangedLocally()
        {
            WasConfigChangedLocally = true;
        }

        /// <summary>
        /// Passes the value straight through, so the transition guard in IsStorageNotAvailable
        /// decides whether StorageIsBlocked fires.
        /// </summary>
        public void NotifyStorageAvailabilityChanged(bool value)
        {
            IsStorageNotAvailable = value;
        }
    }
}
