/*
 * Carries the public options for the core. BaseCore's constructor calls SaveTo, which copies the
 * options into kernel parameters and fills gaps from a local application profile that registers
 * "configs" and "logs" directories. A blank config name becomes recar2.cfg in the configs
 * directory, and a relative name is passed through FromAssemblyLocation. ActiualConfigFilename is
 * set only by SaveTo, and BaseCore reads it later when saving and loading settings.
 */
using System.IO;
using System.Linq;
using Dalledor.AppServices;
using Recar2.Core;
using Recar2.Protection;

namespace Recar2.Internals
{
    public class BaseCoreInitializationParameters
    {
        public string LogDirectory
        {
            get;
            set;
        }

        public bool UseIntegratedLogSubsystem { get; set; } = true;

        public string ConfigFilename
        {
            get;
            set;
        }

        internal string ActiualConfigFilename
        {
            get;
            private set;
        }
        
        public string LicenseFileLocation
        {
            get;
            set;
        }
        public bool Advanced
        {
            get;
            set;
        }

        public bool ConvertPlateToCapsLatin
        {
            get;
            set;
        }

        public TrialDelegate TrialDelegate
        {
            get;
            set;
        }

        internal bool AutoSaveConfiguration
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Internal, so instances can only be created inside this assembly, directly or through
        /// derived types.
        /// </summary>
        internal BaseCoreInitializationParameters()
        {
        }

        internal virtual void SaveTo(KernelInitializationParameters parameters)
        {
            var appProfile = new Dalledor.AppServices.ApplicationProfileService("Dalledor", "Recar2.Core").GetRoot(
                ApplicationProfileRootUsage.Local);

            appProfile.RegisterDirectory("configs", ApplicationProfileDirectoryUsage.Configuration);
            appProfile.RegisterDirectory("logs", ApplicationProfileDirectoryUsage.LogFiles);

            ActiualConfigFilename = ConfigFilename;
            // Null, empty or whitespace names all fall back to the profile's configuration
            // directory.
            if (string.IsNullOrWhiteSpace(ActiualConfigFilename))
            {
                var configFilenameDirectory = appProfile.Directories
                    .First(d => d.Usage == ApplicationProfileDirectoryUsage.Configuration);

                // The directory is created here so that a later save finds it.
                configFilenameDirectory.EnsureExists();

                ActiualConfigFilename = Path.Combine(configFilenameDirectory.FullPath, "recar2.cfg");
            }

            // A relative name such as "my.cfg" goes through FromAssemblyLocation; a rooted path is
            // kept as given.
            if (!Path.IsPathRooted(ActiualConfigFilename))
            {
                ActiualConfigFilename = Dalledor.Diagnostics.FileNameGenerator.FromAssemblyLocation(ActiualConfigFilename);
            }

            parameters.ProgramKind = ProgramKind.Recar2Sdk;
            parameters.LicenseFileLocation = LicenseFileLocation;

            parameters.LogDirectory = LogDirectory;
            // A blank log directory falls back to the profile's "logs" directory, which is created
            // if missing.
            if (string.IsNullOrWhiteSpace(parameters.LogDirectory))
            {
                var logDirectory = appProfile.Directories
                    .First(d => d.Usage == ApplicationProfileDirectoryUsage.LogFiles);

                logDirectory.EnsureExists();

                parameters.LogDirectory = logDirectory.FullPath;
            }

            // The flag is inverted: ConvertPlateToCapsLatin set to true gives
            // DenormalizeToCyrillic false, and the default false gives true.
            parameters.DenormalizeToCyrillic = !ConvertPlateToCapsLatin;
        }
    }
}
