/*
 * Disables the download when VersionLogicHelper considers the packet and server versions equal.
 * Otherwise the download is enabled only if the server version can be updated to the packet
 * version.
 */
using GUISDK;

namespace Configurator.ServerUpdate
{
    internal class PacketVersionAndServerVersionToDownloadEnabledConverter : MultiValueConverter<string, string, bool>
    {
        #region реализация MultiValueConverter<string, string, bool>

        protected override bool Convert(string packetVersion, string serverVersion)
        {
            if (VersionLogicHelper.VersionsAreEqual(packetVersion, serverVersion))
            {
                return false;
            }
            return VersionLogicHelper.CanUpdateToVersion(serverVersion, packetVersion);
        }
        #endregion
    }
}
