using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;

// Logging of the Dalledor base library (missing from the repository), written from its callers in the Recar2 engine:
// named logs whose lines ("time level name: message") go to System.Diagnostics.Trace, where the host's listeners
// take them.
namespace Dalledor.Diagnostics.Logs
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
    }

    public interface ILog
    {
        string Name { get; }

        void Debug(string message, Exception exception = null);

        void DebugFormat(string format, params object[] args);

        void Info(string message, Exception exception = null);

        void InfoFormat(string format, params object[] args);

        void Warn(string message, Exception exception = null);

        void Error(string message, Exception exception = null);

        void Fatal(string message, Exception exception = null);
    }

    public static class LogManager
    {
        private static readonly ConcurrentDictionary<string, ILog> Logs = new ConcurrentDictionary<string, ILog>();

        public static ILog GetLog(string name) => Logs.GetOrAdd(name, n => new TraceLog(n));

        public static ILog GetLog(Type type) => GetLog(type.FullName);

        /// <summary>The log named after the class whose static or instance code calls it.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog GetCurrentClassLog() => GetLog(new StackFrame(1, false).GetMethod().DeclaringType);

        private sealed class TraceLog : ILog
        {
            public TraceLog(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public void Debug(string message, Exception exception = null) => Write(LogLevel.Debug, message, exception);

            public void DebugFormat(string format, params object[] args) => Write(LogLevel.Debug, string.Format(format, args), null);

            public void Info(string message, Exception exception = null) => Write(LogLevel.Info, message, exception);

            public void InfoFormat(string format, params object[] args) => Write(LogLevel.Info, string.Format(format, args), null);

            public void Warn(string message, Exception exception = null) => Write(LogLevel.Warn, message, exception);

            public void Error(string message, Exception exception = null) => Write(LogLevel.Error, message, exception);

            public void Fatal(string message, Exception exception = null) => Write(LogLevel.Fatal, message, exception);

            private void Write(LogLevel level, string message, Exception exception)
            {
                Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {Name}: {message}{(exception == null ? "" : Environment.NewLine + exception)}");
            }
        }
    }

    /// <summary>Optional detailed trace of the engine; null while nobody listens.</summary>
    public static class Tracing
    {
        public static ITracer Tracer { get; set; }
    }

    public interface ITracer
    {
        void Write(string message);
    }
}
