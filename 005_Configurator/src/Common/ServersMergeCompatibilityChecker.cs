/*
 * Checks that two servers can be merged by comparing their license parameters, first the product
 * edition and then the license language. It throws ConfigProviderException on the first mismatch.
 * A call that returns normally means both checks passed.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Localization.Strings.Configurator;

namespace Configurator.Common
{
    using ConfigStorage = Localization.Strings.Configurator.ConfigStorage;
    internal class ServersMergeCompatibilityChecker
    {
        public static void CheckServersCompatibility(ServerInfo firstServerInfo, ServerInfo secondServerInfo)
        {
            CheckProductEditionCompatibility(firstServerInfo, secondServerInfo);
            CheckLanguageCompatibility(firstServerInfo, secondServerInfo);
        }

        private static void CheckLanguageCompatibility(ServerInfo firstServerInfo, ServerInfo secondServerInfo)
        {
            // firstLang is read from the second server and secondLang from the first. The check
            // only tests equality, but the error message lists the second server's language before
            // the first's.
            var firstLang = secondServerInfo.LicenseParameters.Language;
            var secondLang = firstServerInfo.LicenseParameters.Language;

            if (Equals(secondLang, firstLang))
            {
                return;
            }

            // Языки лиц не равны.
            var systemLanguageName = LicLanguageHelper.CultureToString(firstLang);
            var licLanguageName = LicLanguageHelper.CultureToString(secondLang);

            throw new ConfigProviderException(string.Format(ConfigStorage.DontMatchesLicenseTypes, systemLanguageName, licLanguageName));
        }

        private static void CheckProductEditionCompatibility(ServerInfo firstServerInfo, ServerInfo secondServerInfo)
        {
            // The locals take their servers crosswise, as in the language check: firstLicenseType
            // comes from the second server, and the message shows that edition first.
            var firstLicenseType = LicenseCheckHelper.DetermineSystemEdition(secondServerInfo.LicenseParameters);
            var secondLicenseType = LicenseCheckHelper.DetermineSystemEdition(firstServerInfo.LicenseParameters);

            if (!IsEditionsCompatible(secondLicenseType, firstLicenseType))
            {
                // Типы не равны.
                throw new ConfigProviderException(string.Format(ConfigStorage.DontMatchesLicenseTypes, firstLicenseType, secondLicenseType));
            }
        }

        private static bool IsEditionsCompatible(SystemEditions firstLicenseType, SystemEditions secondLicenseType)
        {
            if (firstLicenseType == secondLicenseType)
            {
                return true;
            }

            // Different editions pass only when both are Business or Enterprise. For example,
            // Business with Enterprise passes, while Business with any other edition throws.
            return (firstLicenseType == SystemEditions.Business || firstLicenseType == SystemEditions.Enterprise)
                   && (secondLicenseType == SystemEditions.Business || secondLicenseType == SystemEditions.Enterprise);
        }
    }
}
