using System;

namespace Gardalor.Archiving
{
    /// <summary>
    /// The settings of an archive logic drive, kept in its folder (ArchiveLogicDrive.xml): the folder that holds its
    /// archive, its own id and the id of the archive that it belongs to.
    /// </summary>
    [Serializable]
    public class ArchiveLogicDriveConfig
    {
        [NonSerialized]
        private string _fileName;

        public ArchiveLogicDriveConfig()
        {
        }

        /// <summary>Settings that Serialize writes to <paramref name="fileName"/>.</summary>
        public ArchiveLogicDriveConfig(string fileName)
        {
            _fileName = fileName;
        }

        public string ArchiveBaseDirectory { get; set; }

        public Guid ArchiveLogicDriveId { get; set; }

        /// <summary>The archive (ArchiveConfig.ArchiveId) that the drive belongs to; empty for none.</summary>
        public Guid ArchiveId { get; set; }

        public bool IsTemporalArchive { get; set; }

        public Guid RingId { get; set; }

        public bool IsUseFirebird { get; set; }

        /// <summary>The settings of an XML file, else of its backup copy; null when neither can be read.</summary>
        public static ArchiveLogicDriveConfig Deserialize(string fileName, string backupFileName)
        {
            var config = Gardalor.Util.SerializationHelper.TryReadXml<ArchiveLogicDriveConfig>(fileName);
            if (config == null)
            {
                config = Gardalor.Util.SerializationHelper.TryReadXml<ArchiveLogicDriveConfig>(backupFileName);
            }
            if (config != null)
            {
                config._fileName = fileName;
            }
            return config;
        }

        /// <summary>Writes the settings to their file.</summary>
        public void Serialize()
        {
            Gardalor.Util.SerializationHelper.WriteXml(_fileName, this);
        }
    }
}
