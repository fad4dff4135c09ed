using System;
using System.Linq;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Configurator.MainMenu;

namespace Configurator
{
    /// <summary>The configurator as the app host runs it (Construct / Run / Release).</summary>
    internal interface IConfiguratorConstructor : ServerBuilder
    {
    }

    /// <summary>The editor's way back to the configurator's start: connect again, or end.</summary>
    internal interface IConfiguratorSwitch
    {
        /// <summary>Connects again with the login (asked again first when needLogin).</summary>
        Task ReConnectAsync(IUserCredentials credentials, bool needLogin);

        void Close();
    }

    /// <summary>How the configurator behaves where an edition of it may differ.</summary>
    public interface IConfiguratorBehaviour
    {
        /// <summary>Whether the channel editor keeps quiet about changed stream settings.</summary>
        bool SuppressWarningsInChannelSettingsEditor { get; }

        /// <summary>The stages that the older shell's stages bar disables (null: none).</summary>
        System.Collections.Generic.List<ConfigStages> DisabledConfigStages { get; }
    }

    /// <summary>The configurator's own behaviour: it warns.</summary>
    public class DefaultConfiguratorBehaviour : IConfiguratorBehaviour
    {
        public bool SuppressWarningsInChannelSettingsEditor
        {
            get { return false; }
        }

        public System.Collections.Generic.List<ConfigStages> DisabledConfigStages
        {
            get { return null; }
        }
    }

    /// <summary>
    /// The configurator's command line (the client arguments that the updater passes on): -server IP, -port N, -user NAME,
    /// -pass PASSWORD or -ph PASSWORD-HASH, -usertype TYPE; -smoketest (a start that ends without asking, for tests),
    /// -installlic (the licence is installed without asking).
    /// </summary>
    internal class CommandLineArgs
    {
        public string ServerIp { get; private set; }

        public int ServerPort { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        /// <summary>The password's hash (-ph), else the hash of -pass.</summary>
        public string PasswordHash { get; private set; }

        public UserType UserType { get; private set; }

        public bool IsSmokeTest { get; private set; }

        public bool InstallLicMode { get; private set; }

        public static CommandLineArgs Create()
        {
            return Parse(Environment.GetCommandLineArgs().Skip(1).ToArray());
        }

        public static CommandLineArgs Parse(string[] args)
        {
            var result = new CommandLineArgs();
            string hash = null;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i].ToLowerInvariant())
                {
                    case "-server":
                        result.ServerIp = value;
                        i++;
                        break;
                    case "-port":
                        int port;
                        result.ServerPort = int.TryParse(value, out port) ? port : Credentials.DefaultPort;
                        i++;
                        break;
                    case "-user":
                        result.UserName = value;
                        i++;
                        break;
                    case "-pass":
                        result.Password = value;
                        i++;
                        break;
                    case "-ph":
                        hash = value;
                        i++;
                        break;
                    case "-usertype":
                        UserType userType;
                        if (Enum.TryParse(value, true, out userType))
                            result.UserType = userType;
                        i++;
                        break;
                    case "-smoketest":
                        result.IsSmokeTest = true;
                        break;
                    case "-installlic":
                        result.InstallLicMode = true;
                        break;
                }
            }
            result.PasswordHash = hash ?? MD5Helper.MD5HashWithCheckEmpty(result.Password ?? string.Empty);
            return result;
        }
    }
}
