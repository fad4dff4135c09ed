/*
 * Holds process-wide settings: the application's isolated storage settings and an H.264 flag that
 * defaults to true. The static constructor loads the flag on first use, skips design time and
 * swallows any exception, so defaults remain.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO.IsolatedStorage;
using System.ComponentModel;

namespace SolveTro
{
    public static class LibState
    {
        public static IsolatedStorageSettings Settings;
        public static bool EnableH264 = true;

        static LibState()
        {
            try
            {
                if (LicenseManager.UsageMode != LicenseUsageMode.Designtime && IsolatedStorageSettings.ApplicationSettings != null)
                {
                    Settings = IsolatedStorageSettings.ApplicationSettings;
                    LoadSettings();
                }
            }
            catch (Exception)
            {
            }
        }

        public static void LoadSettings()
        {
            if (Settings.Contains("EnableH264"))
            {
                // The stored value must be a string. A non-string or unparsable value leaves
                // EnableH264 true.
                if (!Boolean.TryParse(Settings["EnableH264"] as string ?? "true", out EnableH264))
                    EnableH264 = true;
            }
        }
    }
}
