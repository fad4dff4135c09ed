/*
 * Mutable pair of maximum and used license counts, both starting at zero.
 */
namespace Configurator.TabApplying
{
    class LicenseCounter
    {
        public int MaxLicenseCount;
        public int UsedLicenseCount;

        public LicenseCounter()
        {
            MaxLicenseCount = 0;
            UsedLicenseCount = 0;
        }
    }
}
