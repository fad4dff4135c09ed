/*
 * Immutable holder for a soft key's numeric id: ActivateSoftKey creates it and
 * GetSoftKeyLicenseBytes reads KeyId back to fetch that key's licenses.
 */
namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Хранит информацию о софт-ключе.
    /// </summary>
    internal class SoftKeyInfo
    {
        #region Public properties

        public ulong KeyId { get; private set; }

        #endregion

        #region Constructors

        public SoftKeyInfo(ulong keyId)
        {
            KeyId = keyId;
        }

        #endregion
    }
}
