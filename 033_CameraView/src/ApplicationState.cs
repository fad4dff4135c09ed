/*
 * Holds the viewer's process-wide state in static fields and persists part of it to the isolated
 * storage application settings. The static constructor binds Settings and calls LoadSettings,
 * except in design mode. Every save and load method returns early while Settings is null, so the
 * field defaults stay in effect. LoadGridType restores the grid layout, SaveSettings writes the
 * display options back, and the sound flag and volume are read and written straight through
 * Settings as strings on each access.
 */
using CameraView.Grids;
using SolveTro;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Linq;

namespace CameraView
{
    public static class ApplicationState
    {
        /// <summary>
        /// LtvGorizont reads and writes this same field. It stays null until assigned, and
        /// IsSoundOn dereferences it once the "sound" key exists.
        /// </summary>
        public static CallevelGorizontManager MelneDor;
        public static CallevelGorizontManager LtvGorizont { get { return MelneDor; } set { MelneDor = value; } }
        public static Guid SelectedChannelId;
        public static int SelectedChannelNumber = -1;
        public static NavigationService NavigationService;
        /// <summary>
        /// Корневая конфигурация сетки камер
        /// </summary>
        public static GridConfig Grid1Config = new GridConfig();
        public static IsolatedStorageSettings Settings;
        /// <summary>
        /// Becomes false once a grid config has been saved or found in storage.
        /// </summary>
        public static bool FirstTimeLoad = true;
        /// <summary>
        /// Applies only until LoadSettings finds a stored "ratio".
        /// </summary>
        public static RatioSettings RatioValue = new RatioSettings() { Ratio = RatioValues.Auto };
        public static int FrameRate = 10;
        public static bool EnableH264 = true;
        public static bool ShowDebugInfo;
        /// <summary>
        /// Any exception here is swallowed, which leaves Settings null and every default in place.
        /// </summary>
        static ApplicationState()
        {
            try
            {
                if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
                {
                    return;
                }
                if (IsolatedStorageSettings.ApplicationSettings != null)
                {
                    Settings = IsolatedStorageSettings.ApplicationSettings;
                    LoadSettings();
                }
            }
            catch (Exception)
            {
            }
        }

        public static void SaveGridConfig()
        {
            if (Settings == null)
            {
                return;
            }
            // The whole GridConfig object is stored under one key and saved at once.
            Settings["GridConfig"] = Grid1Config;
            Settings.Save();
            FirstTimeLoad = false;
        }


        /// <summary>
        /// A stored config replaces the default one. Afterwards, each default grid type without an
        /// entry gets an empty channel map, so an older stored config still has a map for every
        /// type. Exceptions are logged, not rethrown.
        /// </summary>
        public static void LoadGridType()
        {
            try
            {
                if ((Settings != null) && (Settings.Contains("GridConfig")))
                {
                    Grid1Config = Settings["GridConfig"] as GridConfig;
                    FirstTimeLoad = false;
                }
                foreach (GridTypes gridType in GridTypesHelper.GridTypesAllowedByDefault)
                {
                    if (!Grid1Config.GridsChannels.ContainsKey(gridType))
                    {
                        Grid1Config.GridsChannels.Add(gridType, new Dictionary<int, Guid>());
                    }
                }
            }
            catch (Exception exception)
            {
                SLogger.LogException(exception);
            }
        }

        /// <summary>
        /// Each key is read only when present. Absent keys leave the current field values
        /// unchanged.
        /// </summary>
        public static void LoadSettings()
        {
            if (Settings == null)
            {
                return;
            }
            if (Settings.Contains("ratio"))
            {
                RatioValue = Settings["ratio"] as RatioSettings;
            }
            // A stored value that is not a RatioSettings gives null here, and the replacement has
            // Ratio = Fill (the enum's first member), not Auto.
            if (RatioValue == null)
            {
                RatioValue = new RatioSettings();
            }
            if (Settings.Contains("framerate"))
            {
                // SaveSettings stores this as a boxed int, so a direct unbox is used.
                FrameRate = (int)Settings["framerate"];
            }
            if (Settings.Contains("EnableH264"))
            {
                // SaveSettings writes bool.ToString(), for example "True", and TryParse ignores
                // case. A stored non-string value falls back to "true". An unparsable string gives
                // false.
                if (!Boolean.TryParse(Settings["EnableH264"] as string ?? "true", out EnableH264))
                {
                    EnableH264 = false;
                }
            }
            if (Settings.Contains("ShowDebugInfo"))
            {
                if (!Boolean.TryParse(Settings["ShowDebugInfo"] as string ?? "true", out ShowDebugInfo))
                {
                    ShowDebugInfo = false;
                }
            }

        }

        /// <summary>
        /// True only when the stored "sound" string parses as true and the user group may receive
        /// sound. A missing key or a missing Settings gives false. MelneDor must be set once the key
        /// exists.
        /// </summary>
        public static bool IsSoundOn
        {
            get
            {
                if (Settings == null)
                {
                    return false;
                }
                if (!Settings.Contains("sound"))
                {
                    return false;
                }

                // GetValueOrDefault treats a null CanReceiveSound as false.
                if (!MelneDor.UserGroup.CanReceiveSound.GetValueOrDefault())
                {
                    return false;
                }

                bool soundEnabled;
                if (Boolean.TryParse(Settings["sound"] as string ?? "false", out soundEnabled))
                {
                    return soundEnabled;
                }
                return false;
            }
            set
            {
                if (Settings == null)
                {
                    return;
                }
                // Stored as lowercase "true" or "false", which the getter parses.
                Settings["sound"] = value.ToString().ToLower();
                Settings.Save();
            }
        }

        /// <summary>
        /// Falls back to 0.5 when Settings is null, the key is absent or the string does not parse.
        /// The setter stores two decimals, so 0.756 becomes "0.76". Both directions use the current
        /// culture, so the decimal separator matches.
        /// </summary>
        public static double SoundVolume
        {
            get
            {
                if (Settings == null)
                {
                    return 0.5;
                }
                if (!Settings.Contains("soundvolume"))
                {
                    return 0.5;
                }

                double number;
                // A stored value that is not a string parses as "0" and gives 0, not 0.5.
                if(Double.TryParse(Settings["soundvolume"] as string ?? "0", out number))
                {
                    return number;
                }
                return 0.5;
            }
            set
            {
                if (Settings == null)
                {
                    return;
                }
                Settings["soundvolume"] = value.ToString("F2").ToLower();
                Settings.Save();
            }
        }

        public enum RatioValues
        {
            Fill,
            Uniform,
            Auto,
        }

        public class RatioSettings
        {
            public RatioValues Ratio;
        }

        /// <summary>
        /// Sound and volume are absent here because their setters save on every change.
        /// </summary>
        public static void SaveSettings()
        {
            if (Settings == null)
            {
                return;
            }
            Settings["ratio"] = RatioValue;
            Settings["framerate"] = FrameRate;
            Settings["EnableH264"] =  EnableH264.ToString();
            Settings["ShowDebugInfo"] = ShowDebugInfo.ToString();
            // Copies the flag into LibState before the save, so the two agree after this call.
            LibState.EnableH264 = EnableH264;

            Settings.Save();
        }
    }
}
