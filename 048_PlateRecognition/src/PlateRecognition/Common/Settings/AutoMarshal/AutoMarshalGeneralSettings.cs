/*
 * General settings that add to GeneralSettings a map from a country key to a list of checked plate
 * format names, defaulting to one key, plus a copy constructor.
 */
using AutoVPRSPlugin;
using System;
using System.Collections.Generic;

namespace PlateRecognition.Common.Settings.AutoMarshal
{
    [Serializable]
    public class AutoMarshalGeneralSettings : GeneralSettings
    {
        #region private поля
        private Dictionary<string, List<string>> _checkedCountries;
        #endregion

        public Dictionary<string, List<string>> CheckedCountries
        {
            get { return _checkedCountries; }
            set { _checkedCountries = value; }
        }

        public AutoMarshalGeneralSettings()
        {
            // Default: the key "ru" with three format names.
            _checkedCountries = new Dictionary<string, List<string>>() { { "ru", new List<string>() { "RU_N01_a000aa00", "RU_N02_a000aa100", "RU_N03_a000aa700" } } };
        }

        public AutoMarshalGeneralSettings(AutoMarshalGeneralSettings generalSettings)
        {
            // Assigns the dictionary by reference, so the copy and the source share it, and a
            // change through either shows in both.
            CheckedCountries = generalSettings.CheckedCountries;
            IsDedicated = generalSettings.IsDedicated;
            Password = generalSettings.Password;
            User = generalSettings.User;
            Port = generalSettings.Port;
            IpAddress = generalSettings.IpAddress;
            Version = generalSettings.Version;
        }
    }
}
