/*
 * Validates a license request string and returns it as UTF-8 bytes, logging the reason and
 * throwing GardalorException when it is rejected.
 */
using System;
using System.IO;
using System.Text;
using Gardalor;

namespace Configurator.LicenseInstall
{
    internal class C2VConverter
    {
        /// <summary>
        /// Checks a request string and returns it as UTF-8 bytes. Throws GardalorException on null,
        /// empty or rejected content.
        /// </summary>
        public static byte[] ValidateAndConvertC2V(string c2V)
        {
            if (string.IsNullOrEmpty(c2V))
            {
                var errorMessage = "Received zero or empty c2v string.";
                LicenseInstallLogger.LogInfo(errorMessage);
                throw new GardalorException(errorMessage);
            }

            // The text must contain AdminMode and must not contain crc="0"; both are
            // invariant-culture substring searches, so a match anywhere in the string counts.
            if (c2V.IndexOf("AdminMode", StringComparison.InvariantCulture) < 0 ||
                c2V.IndexOf("crc=\"0\"", StringComparison.InvariantCulture) >= 0)
            {
                var errorMessage = "Received invalid c2v string.";
                LicenseInstallLogger.LogInfo(errorMessage);
                throw new GardalorException(errorMessage);
            }

            using (var stream = new MemoryStream())
            {
                // StreamWriter with Encoding.UTF8 writes the byte order mark first, so the result
                // starts with those three bytes; disposing the writer flushes it before ToArray
                // reads the stream.
                using (var output = new StreamWriter(stream, Encoding.UTF8))
                {
                    output.Write(c2V);
                }

                return stream.ToArray();
            }
        }
    }
}
