/*
 * Packs a license request and the current UI language name into one zip. The request goes under
 * the activation code in hyphenated D format with the McKeyRequest extension. The language name,
 * or ru-RU when none is set, goes as UTF-8 bytes under the name language.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Gardalor.Util;
using Localization;

namespace Configurator.LicenseInstall
{
    internal class LicensePacketizer
    {
        public static byte[] PacketizeC2VBytes(byte[] c2VBytes, Guid activationCode)
        {
            var c2VFilename = string.Format("{0:D}.{1}", activationCode, "McKeyRequest");
            var c2VZip = new ZipHelper.ZipItem(c2VBytes, c2VFilename);
            var language = LocalizationManager.Instance.CurrentLanguage?.Name ?? "ru-RU";
            var languageZip = new ZipHelper.ZipItem(Encoding.UTF8.GetBytes(language), "language");
            return ZipHelper.Zip(new List<ZipHelper.ZipItem> { c2VZip, languageZip });
        }
    }
}
