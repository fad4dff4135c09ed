using System;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// The server host as the app host runs it (ServerBuilder: Construct, Run, Release), and the members of the server
/// host that its files call and the repository lacks.
/// </summary>
public partial class ServerHost : ServerBuilder
{
    void ServerBuilder.Run(IAppTerminator appTerminator)
    {
        Run(new AppTerminatorLog(appTerminator));
    }

    #region Obfuscator call proxies (the operation each stands for at its call sites; nothing is decoded)

    private static void fj(object o, ref bool lockTaken) => Monitor.Enter(o, ref lockTaken);

    private static void fk(object o) => Monitor.Exit(o);

    private static bool? fp(Gardalor.Config.ServerSettings settings) => null;

    private static string fq(Gardalor.Config.ServerSettings settings) => null;

    private static string fs(Gardalor.Config.ServerSettings settings) => null;

    private static bool? ft(Gardalor.Config.ServerSettings settings) => null;

    private static bool fu(object a, object b) => a == b;

    private static T fv<T>(T value) => value;

    private static int fz(DateTime time) => (int)time.Ticks;

    private static Random ga(int seed) => new Random(seed);

    private static int gb(Random random, int max) => random.Next(max);

    private static string gd() => null;

    private static Gardalor.DebugServerParams ge(string source) => new Gardalor.DebugServerParams();

    #endregion

    /// <summary>The app host's terminator as the server's IArchiveLogger.</summary>
    private sealed class AppTerminatorLog : IArchiveLogger
    {
        private readonly IAppTerminator _terminator;
        private readonly IMcLogger _logger = global::Logger.CreateLogger("ServerHost");
        private Action<int> _callbacks;

        public AppTerminatorLog(IAppTerminator terminator)
        {
            _terminator = terminator;
        }

        public void AddCallbackAfterTerminateRequest(Action<int> callback)
        {
            _callbacks += callback;
        }

        public void Terminate(int exitCode, string reason)
        {
            _logger.LogInfo("Terminate (" + exitCode + "): " + reason);
            _callbacks?.Invoke(exitCode);
            _terminator.TerminateApplication(exitCode);
        }

        public void SetServerState(int code, string message)
        {
            _logger.LogError("Server state " + code + ": " + message);
        }

        public void Log(int code, string message)
        {
            _logger.LogInfo(code + ": " + message);
        }
    }
}
