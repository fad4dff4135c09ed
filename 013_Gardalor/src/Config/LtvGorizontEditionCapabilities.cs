using System;
using System.Configuration;

namespace Gardalor.Config
{
    /// <summary>What a server runs on: an ordinary machine, or the maker's video recorder.</summary>
    public enum LtvGorizontEdition
    {
        Software,
        Nvr,
    }

    /// <summary>
    /// The edition of this server (appSettings "Edition", Software when not set) and the functions that each edition
    /// offers: restarting the machine, installing a licence file, updating the server, the drives' hardware and the network through
    /// the client belong to the recorder; logs and UPnP are offered by both.
    /// </summary>
    public static class LtvGorizontEditionCapabilities
    {
        public static LtvGorizontEdition GetCurrentServerEdition()
        {
            LtvGorizontEdition edition;
            var text = ConfigurationManager.AppSettings["Edition"];
            return text != null && Enum.TryParse(text, true, out edition) ? edition : LtvGorizontEdition.Software;
        }

        /// <summary>The name of the edition that the clients show.</summary>
        public static string GetEditionDescription(LtvGorizontEdition edition)
        {
            return edition == LtvGorizontEdition.Nvr ? "NVR" : "Software";
        }

        public static bool IsSupportRestart(LtvGorizontEdition edition)
        {
            return edition == LtvGorizontEdition.Nvr;
        }

        public static bool IsSupportInstallLicence(LtvGorizontEdition edition)
        {
            return edition == LtvGorizontEdition.Nvr;
        }

        /// <summary>The server takes an update package from the client and updates itself (the recorder only).</summary>
        public static bool IsSupportUpdate(LtvGorizontEdition edition)
        {
            return edition == LtvGorizontEdition.Nvr;
        }

        public static bool IsSupportDriveHadwareInfo(LtvGorizontEdition edition)
        {
            return edition == LtvGorizontEdition.Nvr;
        }

        public static bool IsSupportGetLogs(LtvGorizontEdition edition)
        {
            return true;
        }

        public static bool IsSupportUpnp(LtvGorizontEdition edition)
        {
            return true;
        }

        /// <summary>Active Directory users may sign in (both editions: the permissions tab offers them everywhere).</summary>
        public static bool IsSupportAdAuthenticate(LtvGorizontEdition edition)
        {
            return true;
        }

        /// <summary>The server runs the analysts (the software edition; the recorder, licensed as the free edition, does not).</summary>
        public static bool IsSupportAnalyze(LtvGorizontEdition edition)
        {
            return edition != LtvGorizontEdition.Nvr;
        }

        /// <summary>The server sets the machine's network adapters (the NVR only).</summary>
        public static bool IsSupportNetworkInterfaces(LtvGorizontEdition edition)
        {
            return edition == LtvGorizontEdition.Nvr;
        }
    }

    /// <summary>The settings that a new server starts with.</summary>
    public class ServerSettingsDefaults
    {
        private static readonly ServerSettingsDefaults Instance = new ServerSettingsDefaults();

        public static ServerSettingsDefaults GetInstance()
        {
            return Instance;
        }

        public ServerSettingsDefaults GetDefaultConfig()
        {
            return this;
        }

        public ServerSettings GetDefaultValue()
        {
            return new ServerSettings();
        }
    }
}
