// STAND-IN for the two dongle APIs that the main server (041_ZenraRio) checks its licence with and that cannot be had
// here: the Guardant dongle API (namespace Guardant) and the Aladdin HASP API (namespace Aladdin.HASP). No dongle is
// attached: no key is found, no handle is valid, no log-in succeeds and every transform refuses. Compiled into the
// server's assembly (041_ZenraRio.csproj), whose protection (ChannelLimits, ConfigStorageWriter, LicenseVerifier) calls it.
using System;

namespace Guardant
{
    /// <summary>A handle of a dongle session; the stand-in makes none that is valid.</summary>
    public sealed class Handle
    {
        internal Handle()
        {
        }
    }

    /// <summary>Algorithm numbers of the dongle's transforms.</summary>
    public enum GrdAlgNum : uint
    {
    }

    /// <summary>Modes of a dongle transform (combined with + or |).</summary>
    public struct GrdAM
    {
        private readonly int _value;

        private GrdAM(int value)
        {
            _value = value;
        }

        public static readonly GrdAM CFB = new GrdAM(1);

        public static readonly GrdAM Decrypt = new GrdAM(2);

        public static GrdAM operator +(GrdAM a, GrdAM b) => new GrdAM(a._value | b._value);

        public static GrdAM operator |(GrdAM a, GrdAM b) => new GrdAM(a._value | b._value);
    }

    /// <summary>The dongle calls of the server. No dongle is found.</summary>
    public static class GuardantApi
    {
        /// <summary>The licence id read from the dongle; 0: none.</summary>
        public static uint GetVersion() => 0;

        public static bool Login(uint id, ref Handle handle) => false;

        /// <summary>The protected value of a key slot; none exists.</summary>
        public static int LogIn(Handle handle, int slot, ref bool exists)
        {
            exists = false;
            return 0;
        }

        public static bool IsHandleValid(Handle handle) => false;

        public static void Transform(Handle handle, GrdAlgNum algorithm, byte[] data, GrdAM mode, byte[] initVector)
        {
            throw new InvalidOperationException("Guardant: no dongle");
        }
    }
}

namespace Aladdin.HASP
{
    /// <summary>A session with a HASP key; the stand-in opens none.</summary>
    public sealed class Hasp
    {
        internal Hasp()
        {
        }
    }
}
