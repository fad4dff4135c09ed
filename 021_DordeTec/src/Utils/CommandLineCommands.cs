using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;

namespace DordeTec
{
    /// <summary>A command of a program's command line: its name (with its dash) and the arguments that follow it.</summary>
    public interface ICommand
    {
        string Name { get; }

        string[] Args { get; }
    }

    /// <summary>Runs the commands of a program's command line that it knows; throws UnknownCommandNameException for the others.</summary>
    public interface ICommandExcecutor
    {
        void ExcecuteCommand(ICommand command);
    }

    /// <summary>The executor does not know the command (it is the program's setting, or another program's).</summary>
    public class UnknownCommandNameException : Exception
    {
        public UnknownCommandNameException(ICommand command)
            : base("Unknown command " + command.Name)
        {
            Command = command;
        }

        public ICommand Command { get; private set; }
    }

    /// <summary>
    /// Hands the commands of the command line to an executor: each word that begins with a dash is a command, the words
    /// after it up to the next one its arguments. A command that the executor does not know is passed over; one that
    /// fails is logged, and the next ones still run.
    /// </summary>
    public static class CommandLineArgumentsManager
    {
        public static void ProcessCommands(ICommandExcecutor executor)
        {
            ProcessCommands(executor, Environment.GetCommandLineArgs().Skip(1).ToArray());
        }

        public static void ProcessCommands(ICommandExcecutor executor, string[] args)
        {
            foreach (var command in Parse(args))
            {
                try
                {
                    executor.ExcecuteCommand(command);
                }
                catch (UnknownCommandNameException)
                {
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "Command " + command.Name);
                }
            }
        }

        private static IEnumerable<Command> Parse(string[] args)
        {
            Command current = null;
            foreach (var arg in args)
            {
                if (arg.StartsWith("-", StringComparison.Ordinal))
                {
                    if (current != null)
                        yield return current;
                    current = new Command(arg);
                }
                else if (current != null)
                {
                    current.ArgsList.Add(arg);
                }
            }
            if (current != null)
                yield return current;
        }

        private sealed class Command : ICommand
        {
            public Command(string name)
            {
                Name = name;
            }

            public readonly List<string> ArgsList = new List<string>();

            public string Name { get; private set; }

            public string[] Args
            {
                get { return ArgsList.ToArray(); }
            }
        }
    }
}
