using System.IO;
using System.Security.Cryptography;

// STAND-IN for the reader of Recar2's signed licence files (recar*.lic, or the trial licence of the activation
// controller), which checks a file's signature with the public key read from the dongle. The signing scheme is the
// vendor's and no licence can be had: every licence is refused as not validly signed. Compiled into the Recar2
// assembly (018_Recar2.csproj).
namespace Recar2.Protection
{
    internal static class LicenseHelper
    {
        public static LicenseConstraints GetLicenseConstraintsFromFile(string fileName, string publicKey, out string unsignedLicense)
        {
            using (var stream = File.OpenRead(fileName))
                return GetLicenseConstraints(stream, publicKey, out unsignedLicense);
        }

        public static LicenseConstraints GetLicenseConstraints(Stream license, string publicKey, out string unsignedLicense)
        {
            unsignedLicense = null;
            throw new CryptographicException("The licence's signature is not valid.");
        }
    }
}
