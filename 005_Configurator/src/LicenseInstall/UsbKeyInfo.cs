/*
 * Holds the id of a USB key, fixed at construction.
 */
namespace Configurator.LicenseInstall
{
    internal class UsbKeyInfo
    {
        public uint KeyId { get; private set; }

        public UsbKeyInfo(uint keyId)
        {
            KeyId = keyId;
        }
    }
}
