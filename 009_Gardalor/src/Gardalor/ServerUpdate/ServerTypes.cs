using System;

namespace Gardalor
{
    public enum OSType
    {
        Windows,
        Linux,
    }
}

namespace Gardalor.Server
{
    public enum InstallationTypes
    {
        Undefined,
        Server,
        Standalone,
        Full,
        Gardalor,
        NvrHardDrive,
        RemoteWorkstation,
    }

    public enum Platforms
    {
        X86,
        X64,
    }

    public enum ServerEditions
    {
        Lite,
        Ultra,
        Pro,
        Standard,
    }

    /// <summary>
    /// What an update package is made for: installation type, platform, OS, edition and NVR mode. Two types
    /// with the same five values are equal (an update package is kept and looked up by its type).
    /// </summary>
    [Serializable]
    public class ServerType
    {
        public InstallationTypes InstallationType { get; set; }

        public Platforms Platform { get; set; }

        public OSType OsType { get; set; }

        public ServerEditions ServerEdition { get; set; }

        public bool IsNvrMode { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as ServerType;
            return other != null && other.InstallationType == InstallationType && other.Platform == Platform
                   && other.OsType == OsType && other.ServerEdition == ServerEdition && other.IsNvrMode == IsNvrMode;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>The five values joined by '_', e.g. "Server_X64_Windows_Lite_False" (TryParse reads it back).</summary>
        public override string ToString()
        {
            return string.Join("_", InstallationType, Platform, OsType, ServerEdition, IsNvrMode);
        }

        public static bool TryParse(string text, out ServerType serverType)
        {
            serverType = null;
            var parts = (text ?? string.Empty).Split('_');
            InstallationTypes installationType;
            Platforms platform;
            OSType osType;
            ServerEditions edition;
            bool isNvrMode;
            if (parts.Length != 5 || !Enum.TryParse(parts[0], out installationType) || !Enum.TryParse(parts[1], out platform)
                || !Enum.TryParse(parts[2], out osType) || !Enum.TryParse(parts[3], out edition) || !bool.TryParse(parts[4], out isNvrMode))
                return false;
            serverType = new ServerType { InstallationType = installationType, Platform = platform, OsType = osType, ServerEdition = edition, IsNvrMode = isNvrMode };
            return true;
        }
    }
}
