using System;
using System.IO;

namespace Gardalor.Config
{
    /// <summary>A network folder that the server connects as a drive (net use) before it opens its archive.</summary>
    [Serializable]
    public class NetworkDriveSettings
    {
        public string localPath;

        public string networkPath;

        public string login;

        public string pass;
    }
}

namespace Gardalor.Archiving
{
    /// <summary>The manual replication switch of a server's archive, kept in a file beside the server's configuration.</summary>
    [Serializable]
    public class ArchiveReplicationConfig
    {
        public Guid ArchiveId { get; set; }

        public bool IsEnableManualReplication { get; set; }

        public void Serialize(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Gardalor.Util.SerializationHelper.Serialize(this));
        }

        /// <summary>The switch saved in the file; null when there is none.</summary>
        public static ArchiveReplicationConfig Deserialize(string path)
        {
            return File.Exists(path) ? Gardalor.Util.SerializationHelper.Deserialize(File.ReadAllBytes(path)) as ArchiveReplicationConfig : null;
        }
    }
}

namespace Gardalor
{
    /// <summary>The server's debugging switches: files named after a switch beside the server turn it on.</summary>
    public class DebugServerParams
    {
        public DebugServerParams()
        {
            DisableStreamStatistic = File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DisableStreamStatistic"));
        }

        /// <summary>No statistics of the channels' streams are gathered ("one server" mode).</summary>
        public bool DisableStreamStatistic { get; private set; }
    }
}
