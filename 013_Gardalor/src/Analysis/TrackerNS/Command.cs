using System;

namespace Gardalor.Analysis.TrackerNS
{
    public enum CommandType
    {
        GetGeneralSettings,
        GetChannelSettings
    }

    /// <summary>
    /// A request from a client to a tracker analyst.
    /// </summary>
    [Serializable]
    public class Command
    {
        public Command(CommandType type)
        {
            Type = type;
        }

        public CommandType Type { get; private set; }
    }
}
