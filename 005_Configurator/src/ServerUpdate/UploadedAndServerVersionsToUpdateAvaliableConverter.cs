/*
 * Reports an update as available when the uploaded and server versions are both non-blank and
 * differ by exact ordinal comparison, e.g. "1.0" and "1.0.0" count as different.
 */
using GUISDK;

namespace Configurator.ServerUpdate
{
    internal class UploadedAndServerVersionsToUpdateAvaliableConverter : MultiValueConverter<string, string, bool>
    {
        #region реализация MultiValueConverter<string, string, bool>

        protected override bool Convert(string value1, string value2)
        {
            if (string.IsNullOrWhiteSpace(value1))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(value2))
            {
                return false;
            }
            return string.CompareOrdinal(value1, value2) != 0;
        }
        #endregion
    }
}
