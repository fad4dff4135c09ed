using System;

namespace Gardalor.ClientServer.LicenseInstall
{
    /// <summary>The kinds of licence key a server can hold.</summary>
    public enum LicenseKeyTypes
    {
        UsbKey,
        SoftKey,
    }

    /// <summary>A licence key that a server sees (AvailableLicenseKeysRequest answers a list of them).</summary>
    [Serializable]
    public class LicenseKeyInfo
    {
        /// <summary>The soft key that is not made yet: the wizard asks for an activation code first.</summary>
        public static readonly LicenseKeyInfo EmptySoftLicense = new LicenseKeyInfo { Id = "0", LicenseKeyType = LicenseKeyTypes.SoftKey };

        /// <summary>The key's id: hexadecimal for a USB key, decimal for a soft key.</summary>
        public string Id { get; set; }

        public LicenseKeyTypes LicenseKeyType { get; set; }

        public bool IsActivated { get; set; }

        public int SoftKeyUpdateCounter { get; set; }
    }

    /// <summary>Asks the server for the licence keys it sees (List of LicenseKeyInfo).</summary>
    [Serializable]
    public class AvailableLicenseKeysRequest : ServerRequest
    {
        public AvailableLicenseKeysRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }
    }

    /// <summary>Asks the server for the licence request (C2V) of its soft key, as a string.</summary>
    [Serializable]
    public class C2VRequest : ServerRequest
    {
        public C2VRequest(string serverUrl) : base(serverUrl) { }
    }

    /// <summary>Gives the server the licence of its soft key to install.</summary>
    [Serializable]
    public class InstallSoftKeyRequest : ServerRequest
    {
        public InstallSoftKeyRequest(string serverUrl, AuthInfo authInfo, byte[] licenseBytes) : base(serverUrl, authInfo)
        {
            LicenseBytes = licenseBytes;
        }

        public byte[] LicenseBytes { get; set; }
    }
}
