using System;
using System.Diagnostics;
using System.IO;
using FirebirdSql.Data.FirebirdClient;

namespace Backend.Tests.ArchiveDb017
{
    /// <summary>
    /// The Firebird server that .ci/run starts on this machine (SYSDBA, password "masterkey" unless
    /// ISC_PASSWORD says otherwise), and a folder for database files that the server may write to.
    /// </summary>
    internal static class FirebirdServer
    {
        public static string Password => Environment.GetEnvironmentVariable("ISC_PASSWORD") ?? "masterkey";

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "archivedb017-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The server runs as its own user and writes the database files there.
            using (Process chmod = Process.Start(new ProcessStartInfo("chmod", "777 \"" + folder + "\"") { UseShellExecute = false }))
                chmod.WaitForExit();
            return folder;
        }

        public static string ConnectionString(string databasePath)
        {
            return new FbConnectionStringBuilder
            {
                DataSource = "localhost",
                Port = 3050,
                Database = databasePath,
                UserID = "SYSDBA",
                Password = Password,
                Charset = "UTF8",
                Dialect = 3,
                Pooling = false,
            }.ToString();
        }
    }
}
