// STAND-IN for the protection that the Recar2 engine calls and that cannot be had here: the Guardant dongle API of
// the Dalledor base library (Dalledor.AppUtility.GuardantProtection and its records) and the Guardant SP activation
// library. No dongle, no soft key and no activation server exist: a search finds no dongle, every dongle operation
// and every activation refuses. Compiled into the Recar2 assembly (018_Recar2.csproj), whose protection service calls it.
using System;
using System.Text;

namespace Dalledor.AppUtility
{
    public enum GuardantSearchScope
    {
        KeySdk,
        KeySdkandNet,
    }

    /// <summary>What a dongle search looks for: the program number and version written in the dongle, and where.</summary>
    public sealed class DongleSearchFilter
    {
        public byte ProgramNumber { get; set; }

        public byte ProgramVersion { get; set; }

        public GuardantSearchScope Scope { get; set; }
    }

    public sealed class DongleInfo
    {
        public uint Id { get; set; }

        public uint BitMask { get; set; }

        public byte ProgramVersion { get; set; }

        public int RealNetResource { get; set; }
    }

    public sealed class DongleInformation
    {
        public Version FirmwareVersion { get; set; }

        public string Owner { get; set; }
    }

    public class GuardantException : Exception
    {
        public GuardantException(uint errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public uint ErrorCode { get; }
    }

    /// <summary>The search scope for the searches made while it is open.</summary>
    public sealed class GuardantContext : IDisposable
    {
        public GuardantContext(GuardantSearchScope scope)
        {
            Scope = scope;
        }

        public GuardantSearchScope Scope { get; }

        public void Dispose()
        {
        }
    }

    /// <summary>A search for a dongle matching the filter: here none is ever found, so ActiveDongle stays null.</summary>
    public sealed class GuardantProtection : IDisposable
    {
        /// <summary>Error code of the Guardant API: dongle not found.</summary>
        public const uint NotFound = 7;

        public GuardantProtection(DongleSearchFilter filter)
        {
            Filter = filter ?? throw new ArgumentNullException(nameof(filter));
        }

        public DongleSearchFilter Filter { get; }

        public DongleInfo ActiveDongle => null;

        public DongleInformation DongleInformation => throw Refuse();

        public event EventHandler DongleConnected;

        public event EventHandler DongleDisconnected;

        public void Login(uint resource) => throw Refuse();

        public void Logout() => throw Refuse();

        public TimeSpan GetTimeLimit(int algorithm) => throw Refuse();

        public void Decrypt(byte[] data, byte[] initVector) => throw Refuse();

        public byte[] ReadMemory(int address, int length) => throw Refuse();

        public string ReadProtectedString(int item, Encoding encoding) => throw Refuse();

        public string ToText() => $"no dongle (program {Filter.ProgramNumber}, version {Filter.ProgramVersion}, {Filter.Scope})";

        public void Dispose()
        {
        }

        private static GuardantException Refuse() => new GuardantException(NotFound, "Guardant dongle not found.");
    }
}

namespace Guardant
{
    /// <summary>Activation of trial soft keys: it needs the vendor's activation server, so it always refuses.</summary>
    public static class GuardantSp
    {
        public static void Activate(string grdvdFile, string serialNumber, string proxyName, string proxyPassword)
        {
            throw new Dalledor.AppUtility.GuardantException(Dalledor.AppUtility.GuardantProtection.NotFound, "Guardant activation is not available.");
        }

        public static DateTime GetFirstActivationDate(uint dongleId)
        {
            throw new Dalledor.AppUtility.GuardantException(Dalledor.AppUtility.GuardantProtection.NotFound, "Guardant dongle not found.");
        }
    }
}

namespace Dalledor.AppUtility
{
    /// <summary>Decrypts data (the engine's models) with an algorithm of the dongle.</summary>
    public interface IDecoder
    {
        byte[] Decrypt(byte[] data);
    }

    /// <summary>The decoder over a found dongle: without a dongle there is nothing to decrypt with, so it refuses.</summary>
    public sealed class GuardantDecoder : IDecoder
    {
        private readonly GuardantProtection _protection;

        public GuardantDecoder(GuardantProtection protection, bool ownsProtection)
        {
            _protection = protection ?? throw new ArgumentNullException(nameof(protection));
        }

        public byte[] Decrypt(byte[] data)
        {
            _protection.Decrypt(data, null);
            return data;
        }
    }
}
