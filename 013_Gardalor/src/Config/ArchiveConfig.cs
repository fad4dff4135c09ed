using System;

namespace Gardalor.Config
{
    /// <summary>
    /// The settings of a server's archive: its id, when the archive was started anew, and the settings of
    /// the Firebird server that keeps its databases.
    /// </summary>
    [Serializable]
    public class ArchiveConfig
    {
        public ArchiveConfig()
        {
            FirebirdConfig = new FirebirdConfig();
        }

        /// <summary>Empty for an archive that has none yet; the server's archive start gives it one.</summary>
        public Guid ArchiveId { get; set; }

        public DateTime? NewArchiveStartTime { get; set; }

        public FirebirdConfig FirebirdConfig { get; set; }

        /// <summary>The archive settings of an XML file, else of its backup copy; null when neither can be read.</summary>
        public static ArchiveConfig Deserialize(string fileName, string backupFileName)
        {
            return Gardalor.Util.SerializationHelper.TryReadXml<ArchiveConfig>(fileName)
                   ?? Gardalor.Util.SerializationHelper.TryReadXml<ArchiveConfig>(backupFileName);
        }
    }
}
