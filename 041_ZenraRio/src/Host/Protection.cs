using System;
using System.Collections.Generic;
using System.IO;
using Aladdin.HASP;
using Gardalor;
using Gardalor.Protection;
using Guardant;

// The server's licence protection as its files call it (missing from the repository, written from the callers): the
// licence file and the two dongles (Guardant, HASP) behind it. The dongle APIs are stand-ins that find no dongle
// (stubs/ServerDongles), so every check here ends in a refusal: no key is available, no key id is read and no
// licence block is decoded. Nothing here makes or accepts a key.

/// <summary>The Guardant side of the protection and the licence file.</summary>
internal static class ChannelLimits
{
    /// <summary>Whether a Guardant dongle is attached (else the HASP key is asked).</summary>
    public static bool IsProtectionPresent() => GuardantApi.IsHandleValid(EventDistributor.CreateGuardantSession() as Handle);

    public static bool IsEnabled() => IsProtectionPresent();

    /// <summary>Whether any protection key answers: the Guardant dongle or the HASP key.</summary>
    public static bool IsKeyAvailable() => IsProtectionPresent() || ConfigStorageWriter.GetKeyProvider().KeyId != 0;

    /// <summary>Lets the dongle driver go before it is asked again.</summary>
    public static void Release()
    {
    }

    /// <summary>The licence checks run quietly when the server runs as a service.</summary>
    public static bool IsRunningAsService() => !Environment.UserInteractive;

    /// <summary>The number of licence blocks in a licence file.</summary>
    public static int GetProcessorCount() => 1;

    /// <summary>The licence file (LogDirectoryProvider.GetLicenseClientFilePath); null when there is none.</summary>
    public static byte[] ReadLicenseFileBytes() => FileOps.ReadAllBytes(LogDirectoryProvider.GetLicenseClientFilePath());

    /// <summary>The kind of a licence file, told by the id in its last 16 bytes; Unknown for any other file.</summary>
    public static LicFileTypes GetLicenseFileType(byte[] licenseFile)
    {
        if (licenseFile == null || licenseFile.Length < 16)
            return LicFileTypes.Unknown;
        var idBytes = new byte[16];
        Buffer.BlockCopy(licenseFile, licenseFile.Length - 16, idBytes, 0, 16);
        var id = new Guid(idBytes);
        foreach (LicFileTypes type in Enum.GetValues(typeof(LicFileTypes)))
        {
            if (type != LicFileTypes.Unknown && GetLicenseFileId(type) == id)
                return type;
        }
        return LicFileTypes.Unknown;
    }

    /// <summary>The id that marks a licence file of a kind; the ids of the issued kinds are not in the repository.</summary>
    public static Guid GetLicenseFileId(LicFileTypes type) => Guid.Empty;
}

/// <summary>The HASP side of the protection.</summary>
internal static class ConfigStorageWriter
{
    /// <summary>The HASP key found: its id and number (0: no key).</summary>
    public class HaspInfo
    {
        public ulong KeyId { get; set; }

        public int KeyNumber { get; set; }
    }

    /// <summary>The attached HASP key; the stand-in API finds none.</summary>
    public static HaspInfo GetKeyProvider() => new HaspInfo();

    /// <summary>The key id that the licence was issued for; there is no licence, so none.</summary>
    public static ulong GetLicensedKeyId() => 0;

    /// <summary>Opens the HASP key; null when none is attached.</summary>
    public static Hasp OpenHasp() => null;

    /// <summary>The licence codes kept by the HASP key when no Guardant dongle holds them; none without a key.</summary>
    public static IEnumerable<int> GetFeatureCodes() => new int[0];

    public static byte[] GetKeyBlobFromId(ulong keyId)
    {
        throw new InvalidOperationException("HASP: no key " + keyId);
    }

    public static void Transform(Hasp hasp, int algorithm, byte[] data, long time)
    {
        throw new InvalidOperationException("HASP: no key");
    }

    public static void WriteMemory(Hasp hasp, int offset, byte[] data, long time)
    {
        throw new InvalidOperationException("HASP: no key");
    }
}

namespace Gardalor.Protection
{
    /// <summary>The kinds of licence file.</summary>
    public enum LicFileTypes
    {
        Unknown,
        Talon,
        TalonSigned,
        Compact
    }

    /// <summary>A critical problem found by a protection check (the archive that stopped answering ...).</summary>
    internal static class ProtectionVerifier
    {
        /// <summary>Logs the problem; whether the server may go on (it may not).</summary>
        public static bool Verify(int code, string name, bool critical)
        {
            Logger.LogError("Protection check " + code + (critical ? " (critical): " : ": ") + name);
            return false;
        }
    }

    /// <summary>The licence blocks as they are signed; the block is signed as it stands.</summary>
    internal static class BlockTransformer
    {
        public static byte[] TransformBlock(byte[] block) => (byte[])block.Clone();
    }
}
