using System;
using System.Diagnostics;
using System.IO;
using Gardalor.Config;
using Gardalor.Config.ConfigAcquiring.Retrival;
using Gardalor.GUI.Authentication;

namespace Gardalor.GUI
{
    /// <summary>Starts the configurator beside this program on the server of this machine, with a login asked first.</summary>
    public class ExternalConfiguratorLauncher
    {
        private readonly IAuthenticationService _authenticationService;

        public ExternalConfiguratorLauncher(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
        }

        /// <summary>False when the user cancels the login or the configurator does not start.</summary>
        public bool TryStartConfigurator(int port, bool installLicense)
        {
            var serverUrl = "http://127.0.0.1:" + port + "/";
            var parameters = new AuthenticationWindowParameters(Localization.Strings.BelsaTia.MainWindow.RunConfigurator, serverUrl, false, true);
            Credentials credentials = null;
            if (!_authenticationService.Authenticate(null, parameters, ref credentials))
                return false;
            var arguments = GetArguments(credentials, installLicense);
            try
            {
                Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Gardalor.Common.Config.ConfiguratorExeName), arguments);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Configurator start " + arguments);
                return false;
            }
        }

        /// <summary>The configurator's command line: the server, the login with its password hash, -installlic.</summary>
        public static string GetArguments(Credentials credentials, bool installLicense)
        {
            return "-server " + credentials.ServerIp + " -port " + credentials.ServerPort + " -user \"" + credentials.UserName
                   + "\" -ph \"" + credentials.Password + "\"" + (installLicense ? " -installlic" : string.Empty);
        }
    }

    /// <summary>The title of a program's main window.</summary>
    public static class TitleBuilder
    {
        public static string GetTitle(IProductInfo productInfo, string programName)
        {
            return productInfo == null || string.IsNullOrEmpty(productInfo.ProductName)
                ? programName
                : programName + " - " + productInfo.ProductName;
        }
    }

    /// <summary>The named logs of the client programs.</summary>
    public static class LoggerManager
    {
        public static IMcLogger GetLogger(string name)
        {
            return Logger.CreateLogger(name);
        }
    }
}
