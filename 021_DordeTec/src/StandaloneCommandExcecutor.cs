using Gardalor;
using Gardalor.Config;
using Gardalor.Configurator;
using DordeTec.Utils;
using System;

namespace DordeTec
{
    internal class StandaloneCommandExcecutor : ICommandExcecutor
    {
        public void ExcecuteCommand(ICommand command)
        {
            var args = command.Args;
            if (command.Name == "-run_client")
            {
                var user = string.Empty;
                var password = string.Empty;
                var addComLineArg = string.Empty;
                // Missing trailing arguments stay empty strings; for example, a single argument
                // gives a user with an empty password and no extra arguments.
                if (args.Length > 0)
                {
                    user = GetParameter(args[0]);
                }
                if (args.Length > 1)
                {
                    password = GetParameter(args[1]);
                }
                if (args.Length > 2)
                {
                    addComLineArg = GetParameter(args[2]);
                }
                RunClient(user, password, addComLineArg);
            }
            else if (command.Name == "-run_config")
            {
                var user = string.Empty;
                var password = string.Empty;
                var addComLineArg = string.Empty;
                if (args.Length > 0)
                {
                    user = GetParameter(args[0]);
                }
                if (args.Length > 1)
                {
                    password = GetParameter(args[1]);
                }
                if (args.Length > 2)
                {
                    addComLineArg = GetParameter(args[2]);
                }
                RunConfigurator(user, password, addComLineArg);
            }
            else
                throw new UnknownCommandNameException(command);
        }

        private void RunClient(string user, string password, string additionalCommandLineArgs)
        {
            // Host and port are fixed, so these launches always target port 8080 on the local
            // machine.
            var credentials = new Credentials("127.0.0.1", 8080, user, password, UserType.Local);
            var clientLauncher = new ExternalClientLauncher();
            clientLauncher.StartClient(credentials, additionalCommandLineArgs);
        }

        private void RunConfigurator(string user, string password, string additionalCommandLineArgs)
        {
            var credentials = new Credentials("127.0.0.1", 8080, user, password, UserType.Local);
            StartConfiguratorHelper.LaunchConfigurator(credentials, additionalCommandLineArgs);
        }

        private string GetParameter(string param)
        {
            // Splitting on double quotes yields the text of the first quoted pair: "\"admin\""
            // splits into "", "admin", "" and returns admin, while an unquoted value splits into
            // one piece and comes back unchanged.
            var splitedParameter = param.Split(new []{'\"'});
            if (splitedParameter.Length < 2)
                return param;
            return splitedParameter[1];
        }
    }
}
