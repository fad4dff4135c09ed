using System;
using System.IO;

// Contracts of Recar2's protection that the repository does not hold, written from their callers (the protection
// service, the SDK's activation controller, the kernel).
namespace Recar2.Protection
{
    /// <summary>The kind of program a licence is for; a dongle holds it in its bit mask.</summary>
    public enum ProgramKind
    {
        None = 0,
        Client = 1,
        RecognizeServer = 2,
        SDK = 4,
        Recar2Sdk = 8,
    }

    public enum ProtectionErrorCode
    {
        GuardantNotDetected,
        GuardantHasNotPublicKey,
        LicenseFileNotFound,
        LicenseNotValided,
        LicenseDateExpired,
        TooNewVersion,
        AnotherInstanceIsRunning,
        TrialExpired,
        TrialBroken,
        ActivationExpired,
        LoadModelFail,
    }

    /// <summary>The trial activation that a program offers when no dongle is found.</summary>
    public interface IProtectionActivateController
    {
        /// <summary>The signed trial licence.</summary>
        Stream License { get; }

        /// <summary>The soft key's activation data.</summary>
        Stream Grdvd { get; }

        byte ProductNumber { get; }

        byte ProductVersion { get; }

        /// <summary>Asks for activation; false when the user declines.</summary>
        bool Activation(out string serialNumber, ref string proxyName, ref string proxyPassword);

        /// <summary>Tells how much of the trial is left (zero: expired).</summary>
        void Expired(TimeSpan limitTime);
    }

    public interface IDongleChecker
    {
        bool IsPresent { get; }
    }
}

namespace Recar2.Core
{
    /// <summary>An exception with a message for the user beside its technical one.</summary>
    public interface IDisplayedException
    {
        string DisplayMessage { get; }
    }

    /// <summary>What a video channel is licensed for.</summary>
    public enum ChannelIntend
    {
        NotProcessing,
        VideoProcess,
        VideoView,
        ImageProcess,
    }

    public enum SignaturePermission
    {
        Unknown,
        Undefined,
        Allow,
        Deny,
    }

    /// <summary>A licensed item (a model, a feature) by its type and id.</summary>
    public struct Signature : IEquatable<Signature>
    {
        public Signature(string type, string id)
        {
            Type = type;
            Id = id;
        }

        public string Type { get; }

        public string Id { get; }

        public bool Equals(Signature other) =>
            string.Equals(Type, other.Type, StringComparison.OrdinalIgnoreCase) && string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is Signature other && Equals(other);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Type ?? "") ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Id ?? "");

        public override string ToString() => $"{Type}:{Id}";
    }

    /// <summary>The licence as the kernel sees it.</summary>
    public interface IProtectionService : IDisposable
    {
        event EventHandler DonglePulled;

        event EventHandler DongleInserted;

        bool IsInitialized { get; }

        uint? DongleId { get; }

        TimeSpan TrialTimeLimit { get; }

        TimeSpan LicenseLeftTime { get; }

        DateTime SupportTechLimitDate { get; }

        bool IsDemoVersion { get; }

        double? FpsLimit { get; }

        string GetOwner();

        Dalledor.AppUtility.IDecoder GetDecoder();

        int GetVideoChannelsCount(ChannelIntend intend, int requestedCount);

        /// <exception cref="Recar2.Protection.ProtectionException">The licence's dates do not allow this day or this build.</exception>
        void ValidAllowDate();

        SignaturePermission VerifySignature(Signature signature);
    }
}
