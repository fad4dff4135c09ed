using System;
using System.IO;
using System.Security.Cryptography;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ServerUpdate;
using Gardalor.ServerUpdate.Requests;

// The server's command line and its update (missing from the repository, written from the callers): the update
// package that a client pushes (PushServerUpdatePacketRequest, in chunks) into the update folder of the server's
// update manager (HikUpdateManager), which runs the updater program from there.

namespace Gardalor
{
    /// <summary>
    /// The command line of the server: -port N (its network port), -instance N (its instance number), -nvr; and, where
    /// the standalone host (021) runs it, the login that it starts the client with: -server ip, -user name, -ph hash,
    /// -usertype (External for a user of an external directory).
    /// </summary>
    public class CommandLineArgs
    {
        public int ServerPort { get; private set; } = -1;

        public int InstanceNumber { get; private set; } = -1;

        /// <summary>The server runs on an NVR (its update is the NVR's).</summary>
        public bool NvrFlag { get; private set; }

        public string ServerIp { get; private set; }

        public string UserName { get; private set; }

        public string PassHash { get; private set; }

        public bool IsExternalUser { get; private set; }

        public static CommandLineArgs Create() => Parse(Environment.GetCommandLineArgs());

        public static CommandLineArgs Parse(string[] args)
        {
            var result = new CommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                if (string.Equals(args[i], "-nvr", StringComparison.OrdinalIgnoreCase))
                    result.NvrFlag = true;
                if (i + 1 >= args.Length)
                    continue;
                if (string.Equals(args[i], "-server", StringComparison.OrdinalIgnoreCase))
                    result.ServerIp = args[i + 1];
                else if (string.Equals(args[i], "-user", StringComparison.OrdinalIgnoreCase))
                    result.UserName = args[i + 1];
                else if (string.Equals(args[i], "-ph", StringComparison.OrdinalIgnoreCase))
                    result.PassHash = args[i + 1];
                else if (string.Equals(args[i], "-usertype", StringComparison.OrdinalIgnoreCase))
                    result.IsExternalUser = string.Equals(args[i + 1], UserType.External.ToString(), StringComparison.OrdinalIgnoreCase);
                int value;
                if (!int.TryParse(args[i + 1], out value))
                    continue;
                if (string.Equals(args[i], "-port", StringComparison.OrdinalIgnoreCase))
                    result.ServerPort = value;
                else if (string.Equals(args[i], "-instance", StringComparison.OrdinalIgnoreCase))
                    result.InstanceNumber = value;
            }
            return result;
        }
    }
}

/// <summary>The update failed.</summary>
public class UpdateException : Exception
{
    public UpdateException(string message)
        : base(message)
    {
    }

    public UpdateException(string message, Exception inner)
        : base(message, inner)
    {
    }
}

internal static class ServerUpdateConstants
{
    /// <summary>The updater program (006) that an update runs with -safeserverupdate.</summary>
    public const string UpdaterName = "CallevelGorizontUpdater";
}

internal static class ObjectSerializer
{
    public static string Serialize<T>(T value) => Newtonsoft.Json.JsonConvert.SerializeObject(value);
}

internal static class OsVersionChecker
{
    public static bool IsWindows(OperatingSystem os) => os.Platform == PlatformID.Win32NT;
}

/// <summary>
/// Takes the chunks of an update package that an administrator pushes into the update folder; the last chunk makes the
/// update ready (UpdateExist) and is answered with the file's path and MD5.
/// </summary>
[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
public class PushServerUpdatePacketRequestProcessor : RequestProcessor<PushServerUpdatePacketRequest>
{
    private readonly HikUpdateManager _updateManager;
    private readonly IAuthorizator _authorizator;

    public PushServerUpdatePacketRequestProcessor(HikUpdateManager updateManager, IAuthorizator authorizator)
    {
        _updateManager = updateManager;
        _authorizator = authorizator;
    }

    protected override Exception _ValidateRequestSafe(PushServerUpdatePacketRequest request)
    {
        if (_authorizator.AuthenticateSuperUser(request.AuthInfo) || _authorizator.CanConfigure(request.AuthInfo))
            return null;
        return new ServerAccessDeniedException(GetType().Name);
    }

    protected override void ProcessRequestInternal(PushServerUpdatePacketRequest request)
    {
        var folder = _updateManager.GetUpdateDirectory();
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, Path.GetFileName(request.FileName));
        using (var file = new FileStream(path, request.Offset == 0 ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write))
        {
            file.Seek(request.Offset, SeekOrigin.Begin);
            if (request.Chunk != null)
                file.Write(request.Chunk, 0, request.Chunk.Length);
        }
        if (!request.IsLast)
            return;
        _updateManager.SetServerUpdateState(ServerUpdateStates.UpdateExist);
        string md5;
        using (var hash = MD5.Create())
        using (var file = File.OpenRead(path))
            md5 = BitConverter.ToString(hash.ComputeHash(file)).Replace("-", string.Empty).ToLowerInvariant();
        using (var writer = new ChunkedWriter(OutputStream, 5, 0))
            SendObject(writer, new FileTransmitResult(path, md5));
    }
}
