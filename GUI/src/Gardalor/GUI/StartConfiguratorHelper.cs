using System;
using System.Diagnostics;
using System.IO;
using Gardalor.Config;
using Gardalor.GUI;

namespace Gardalor.Configurator
{
    /// <summary>Starts the configurator beside this program with a login given (no login asked).</summary>
    public static class StartConfiguratorHelper
    {
        /// <summary>The configurator's command line (ExternalConfiguratorLauncher's) and the extra arguments after it.</summary>
        public static void LaunchConfigurator(Credentials credentials, string additionalCommandLineArgs)
        {
            var arguments = ExternalConfiguratorLauncher.GetArguments(credentials, false);
            if (!string.IsNullOrEmpty(additionalCommandLineArgs))
                arguments += " " + additionalCommandLineArgs;
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Gardalor.Common.Config.ConfiguratorExeName), arguments);
        }
    }
}
