using System;

namespace Configurator
{
    /// <summary>The configurator's handling of the exceptions of its background work: they are logged.</summary>
    internal static class Program
    {
        public static void HandleException(Exception exception, string message)
        {
            Logger.LogException(exception, message);
        }
    }
}
