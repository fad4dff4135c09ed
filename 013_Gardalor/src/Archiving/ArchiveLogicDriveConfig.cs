using System;

namespace Gardalor.Archiving
{
    /// <summary>The settings of an archive logic drive: the folder that holds its archive.</summary>
    [Serializable]
    public class ArchiveLogicDriveConfig
    {
        public string ArchiveBaseDirectory { get; set; }
    }
}
