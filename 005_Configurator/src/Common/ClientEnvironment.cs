using Gardalor.ClientServer;

namespace Configurator.Common
{
    /// <summary>How the configurator runs: limited in SaaS mode (Security.IsSaasMode), where the servers' own settings are not offered.</summary>
    internal static class ClientEnvironment
    {
        public static bool IsLimitedMode()
        {
            return Security.IsSaasMode();
        }
    }

    /// <summary>The kind of this program among the client programs that a server updates (UpdateType).</summary>
    internal static class AppInfo
    {
        public static UpdateType GetAppType()
        {
            return UpdateType.Client;
        }
    }

    /// <summary>The names under which the client programs are shown.</summary>
    internal static class AppTypeHelper
    {
        public static string GetPresentationName(UpdateType appType)
        {
            return appType.ToString();
        }
    }
}
