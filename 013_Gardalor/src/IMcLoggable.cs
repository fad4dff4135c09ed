using System;

namespace Gardalor
{
    /// <summary>A part that writes to its own named logger (the configurator's camera tree).</summary>
    public interface IMcLoggable
    {
        IMcLogger LoggerInstance { get; }
    }

    /// <summary>Writes to the logger of an <see cref="IMcLoggable"/>.</summary>
    public static class McLoggableExtensions
    {
        public static void LogError(this IMcLoggable loggable, string info)
        {
            loggable.LoggerInstance.LogError(info);
        }

        public static void LogError(this IMcLoggable loggable, Exception e, string info)
        {
            loggable.LoggerInstance.LogException(e, info);
        }
    }
}
