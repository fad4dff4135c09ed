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

namespace Dalledor.Diagnostics.Logs
{
    /// <summary>The application's own log files: while the token lives, the logs also go to a file in the folder.</summary>
    public static class LogSubsystem
    {
        public static IDisposable Initialize(Framework.AssemblyInfo application, string logDirectory)
        {
            if (string.IsNullOrWhiteSpace(logDirectory))
                return new Token(null);
            System.IO.Directory.CreateDirectory(logDirectory);
            var name = System.IO.Path.GetFileNameWithoutExtension(application?.Assembly.Location ?? "recar2");
            var listener = new System.Diagnostics.TextWriterTraceListener(System.IO.Path.Combine(logDirectory, name + ".log"));
            System.Diagnostics.Trace.Listeners.Add(listener);
            return new Token(listener);
        }

        private sealed class Token : IDisposable
        {
            private System.Diagnostics.TraceListener _listener;

            public Token(System.Diagnostics.TraceListener listener)
            {
                _listener = listener;
            }

            public void Dispose()
            {
                if (_listener == null)
                    return;
                System.Diagnostics.Trace.Listeners.Remove(_listener);
                _listener.Dispose();
                _listener = null;
            }
        }
    }
}

namespace Dalledor.AppUtility.Software
{
    /// <summary>The machine the program runs on, for the log.</summary>
    public static class Hardware
    {
        public static string Processor => $"{Environment.ProcessorCount} x {Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "cpu"}";

        public static string Memory => $"{GC.GetTotalMemory(false) / (1024 * 1024)} MB used";
    }
}

namespace Dalledor.IPL.Collections
{
    /// <summary>Shared empty arrays.</summary>
    public static class Preallocated<T>
    {
        public static readonly T[] EmptyArray = new T[0];
    }
}
