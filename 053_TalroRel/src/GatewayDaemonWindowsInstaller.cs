/*
 * Declares the gateway's Windows service installer with all behaviour inherited.
 */
namespace TalroRel
{
    public class GatewayDaemonWindowsInstaller : WindowsServiceInstallerBase
    {
    }
}
