/*
 * Builds gateway start-up options from the process command line, reading the "-settings" flag as a
 * Base64-serialized GatewaySettings object and "-serverid" as a Guid. Create returns null when no
 * arguments follow the program name. If parsing throws, it logs the command line and calls
 * GatewayProcess.Exit(0).
 */
using System;

namespace TalroRel
{
	public class CommandLineArgs
	{
		public Gardalor.GatewaySettings Settings;
		public Guid ServerId;

		public static CommandLineArgs Create()
		{
			CommandLineArgs args = null;
			string[] temp = Environment.GetCommandLineArgs();
			if (temp.Length > 1)
			{
				args = new CommandLineArgs();
				try
				{
					string[] cmdLineArgs = Environment.GetCommandLineArgs();
					// Index 0 is the program path, so scanning starts at 1; ++i consumes the value
					// after a flag, and a flag given last throws IndexOutOfRangeException, which
					// the catch handles.
					for (int i = 1; i < cmdLineArgs.Length; ++i)
					{
						if (String.Compare(cmdLineArgs[i], "-settings", StringComparison.OrdinalIgnoreCase) == 0)
						{
							args.Settings = Gardalor.Util.SerializationHelper.TryDeserializeBase64( cmdLineArgs[++i] ) as Gardalor.GatewaySettings;
						}
						if (String.Compare(cmdLineArgs[i], "-serverid", StringComparison.OrdinalIgnoreCase) == 0)
						{
							args.ServerId = Guid.Parse(cmdLineArgs[++i]);
						}
					}
				}
				catch (Exception e)
				{
					Logger.LogException(e, $"Некорректные параметры коммандной строки: {Environment.CommandLine}");
					GatewayProcess.Exit(0);
				}
			}
			return args;
		}
	}
}
