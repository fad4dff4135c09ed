/*
 * Edits activity monitoring settings for one channel from a settings screen. The constructor
 * builds a new settings object from the given one, or takes defaults on null, and GetSettings
 * hands that object back. Zones are added from map zones and removed by id. ZonesList exposes the
 * zones and writes edited names and maps back by id. SelectedIndex chooses the zone whose
 * inactivity time the InactiveHours, InactiveMinutes and InactiveSeconds properties read and
 * write, so it must point at an existing zone before any of them is used.
 */
using ActivityMonitoring.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Localization;
using Strings = Localization.Strings;
using GUISDK;
using System.Collections.ObjectModel;

namespace ActivityMonitoring.Client.GUI
{
    public class AnalystSettingsViewModel : INotifyPropertyChanged
    {
        public AnalystSettingsViewModel(ActivityMonitoringSettings gisettings, Guid id)
        {
            // Later edits go to this object, not to the argument, until GetSettings returns it.
            _settings = gisettings == null ? ActivityMonitoringSettings.DefaultSettings() : new ActivityMonitoringSettings(gisettings);
            _channelId = id;
        }

        public Guid ChannelId { get { return _channelId; } }
        
        /// <summary>
        /// Raises ZonesList first so bound views refresh. The returned object is the one this view
        /// model keeps editing, so later changes still reach it.
        /// </summary>
        public ActivityMonitoringSettings GetSettings()
        {
            OnPropertyChanged("ZonesList");

            return _settings;
        }

        public void OnAddNewZoneAction(GUISDK.ZoneBase newZoneBase)
        {
            // A new zone reuses the last zone's inactivity timeout, or the default settings' one
            // when the list is empty.
            TimeSpan ts = _settings.MonitoringZones.Count > 0
                ? _settings.MonitoringZones[_settings.MonitoringZones.Count-1].InactiveTime
                : ActivityMonitoringSettings.DefaultInactiveTime;

            // The number in the name comes from the zone count before the add: with two zones
            // present, the new zone gets the default name followed by " 3".
            var newMonitoringZone = new MonitoringZone
            {
                Id = newZoneBase.Id,
                InactiveTime = ts,
                Name = Strings.CallevelGorizontSDK.ZoneDefaultName + " " + (_settings.MonitoringZones.Count + 1).ToString(CultureInfo.InvariantCulture)
            };

            // The zone keeps the map zone's Id, which is what RemoveZone and the ZonesList setter
            // match on.
            _settings.MonitoringZones.Add(newMonitoringZone);
            
            OnPropertyChanged("ZonesList");

        }

        public void RemoveZone(Guid zoneId)
        {
            // Only the first zone with this id is removed. The break ends the loop before the
            // enumerator moves on over the changed list. If no id matches, nothing is removed, but
            // ZonesList is still raised.
            foreach (var zone in _settings.MonitoringZones.Where(m => m.Id.Equals(zoneId)))
            {
                _settings.MonitoringZones.Remove(zone);
                break;
            }

            OnPropertyChanged("ZonesList");
        }

        /// <summary>
        /// The time properties index the zone list with this value unchecked, so it must stay
        /// within the list.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    OnPropertyChanged("SelectedIndex");

                    //иначе не работает изменение вручную с лок карты
                    OnPropertyChanged("ZonesList");

                    // The three time parts are raised because they now read from a different zone.
                    OnPropertyChanged("InactiveHours");
                    OnPropertyChanged("InactiveMinutes");
                    OnPropertyChanged("InactiveSeconds");
                }
            }
        }

        /// <summary>
        /// Every get builds a new collection holding the zone objects themselves. Adding to or
        /// removing from that collection does not change the settings; only the setter writes back.
        /// </summary>
        public ObservableCollection<ZoneBase> ZonesList
        {
            get
            {
                ObservableCollection<ZoneBase> zones = new ObservableCollection<ZoneBase>();

                foreach (var zone in _settings.MonitoringZones)
                    zones.Add(zone);

                return zones;
            }
            set
            {
                // Zones are matched by Id. Name is always copied, Map only when it is non-null.
                // Entries with no matching zone are ignored, and zones missing from value are
                // kept.
                foreach (var edited in value)
                {
                    foreach (var zone in _settings.MonitoringZones)
                    {
                        if (zone.Id.Equals(edited.Id))
                        {
                            zone.Name = edited.Name;
                            if(edited.Map!=null)
                                zone.Map = edited.Map;
                            break;
                        }
                    }
                }
                OnPropertyChanged("ZonesList");

            }
        }
        public int InactiveSeconds
        {
            get
            {                
                return _settings.MonitoringZones[_selectedIndex].InactiveTime.Seconds;

            }
            set
            {
                TimeSpan ts = _settings.MonitoringZones[_selectedIndex].InactiveTime;

                // The new seconds replace the old part inside a fresh span, and TimeSpan carries
                // any overflow. For example, 0:10:00 with value 75 becomes 0:11:15, which passes
                // the check.
                TimeSpan newSpan= new TimeSpan(ts.Hours, ts.Minutes, value);

                // A rejected value leaves the zone unchanged and raises no change event.
                bool newSpanValid = IsInactiveTimeValid(newSpan);
                if (!newSpanValid)
                    return;
                _settings.MonitoringZones[_selectedIndex].InactiveTime = newSpan;

                // All three parts are raised because a carried value can change the other parts
                // too.
                OnPropertyChanged("InactiveHours");
                OnPropertyChanged("InactiveMinutes");
                OnPropertyChanged("InactiveSeconds");
            }
        }

        /// <summary>
        /// The Max/Min properties give bindings the same bounds that the constants give
        /// IsInactiveTimeValid.
        /// </summary>
        public int MaxInactiveSeconds
        {
            get { return 59; }
        }

        public int MinInactiveSeconds
        {
            get { return 0; }
        }

        public int InactiveMinutes
        {
            get
            {
                return _settings.MonitoringZones[_selectedIndex].InactiveTime.Minutes;
            }
            set
            {
                TimeSpan ts = _settings.MonitoringZones[_selectedIndex].InactiveTime;

                // Overflowing minutes carry into hours: 1:00:00 with value 70 gives 2:10:00.
                TimeSpan newSpan = new TimeSpan(ts.Hours, value, ts.Seconds);

                bool newSpanValid = IsInactiveTimeValid(newSpan);
                if (!newSpanValid)
                    return;
                _settings.MonitoringZones[_selectedIndex].InactiveTime = newSpan;

                OnPropertyChanged("InactiveHours");
                OnPropertyChanged("InactiveMinutes");
                OnPropertyChanged("InactiveSeconds");

            }

        }

        public int MaxInactiveMinutes
        {
            get { return 59; }
        }

        public int MinInactiveMinutes
        {
            get { return 0; }
        }

        public int InactiveHours
        {
            get
            {
                return _settings.MonitoringZones[_selectedIndex].InactiveTime.Hours;
            }
            set
            {
                TimeSpan ts = _settings.MonitoringZones[_selectedIndex].InactiveTime;

                // Only the hours part is replaced. A result above 7 hours, such as value 8, fails
                // the check.
                TimeSpan newSpan = new TimeSpan(value, ts.Minutes, ts.Seconds);

                bool newSpanValid = IsInactiveTimeValid(newSpan);
                if (!newSpanValid)
                    return;
                _settings.MonitoringZones[_selectedIndex].InactiveTime = newSpan;

                OnPropertyChanged("InactiveHours");
                OnPropertyChanged("InactiveMinutes");
                OnPropertyChanged("InactiveSeconds");
            }
        }

        public int MaxInactiveHours
        {
            get { return 7; }
        }

        public int MinInactiveHours
        {
            get { return 0; }
        }



        private readonly ActivityMonitoringSettings _settings;
        private readonly Guid _channelId;

        const int MaxSeconds = 59;
        const int MinSeconds = 0;
        const int MaxMinutes = 59;
        const int MinMinutes = 0;
        const int MaxHours = 7;
        const int MinHours = 0;




        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check and the call.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region private

        private int _selectedIndex;        

        /// <summary>
        /// Each part of the span is checked on its own, not the total length: 7:59:59 passes and
        /// 8:00:00 fails.
        /// </summary>
        private bool IsInactiveTimeValid(TimeSpan ts)
        {
            bool res1 = (ts.Hours <= MaxHours) && (ts.Hours >= MinInactiveHours);
            bool res2 = (ts.Minutes <= MaxMinutes) && (ts.Minutes >= 0) ;

            bool res3 = (ts.Seconds <= MaxSeconds) && (ts.Seconds >= 0);

            return res1 && res2 && res3;

        }

        #endregion
        

    }
}
