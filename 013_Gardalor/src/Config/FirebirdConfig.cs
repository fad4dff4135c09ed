using System;

namespace Gardalor.Config
{
    /// <summary>
    /// How the archive reaches its Firebird server: address, account, connection pool, where the database
    /// files lie, and the Windows pieces (the server's service name, the nbackup tool) as settings.
    /// </summary>
    [Serializable]
    public class FirebirdConfig
    {
        public FirebirdConfig()
        {
            Ip = "localhost";
            Port = 3050;
            User = "SYSDBA";
            Password = "masterkey";
            IsLocalDatabaseStorage = true;
            ConnectionTimeoutSeconds = 15;
            MaxPoolSize = 100;
            ServiceName = "FirebirdServerDefaultInstance";
        }

        public string Ip { get; set; }

        public int Port { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        /// <summary>An embedded server, which opens the database files by their own paths.</summary>
        public bool IsEmbedded { get; set; }

        /// <summary>The server sees the database files by their own paths; else they lie in DatabaseStoragePath.</summary>
        public bool IsLocalDatabaseStorage { get; set; }

        /// <summary>The server's folder of database files, for a server that does not share the archive's paths.</summary>
        public string DatabaseStoragePath { get; set; }

        public int ConnectionTimeoutSeconds { get; set; }

        public int ConnectionLifeTimeSeconds { get; set; }

        public bool Pooling { get; set; }

        public int MinPoolSize { get; set; }

        public int MaxPoolSize { get; set; }

        /// <summary>The Firebird server's Windows service, which a restore of the database files restarts.</summary>
        public string ServiceName { get; set; }

        /// <summary>The nbackup tool; when empty it is looked up in the Windows registry.</summary>
        public string NbackupPath { get; set; }

        public bool DisableForOldVersion { get; set; }
    }
}
