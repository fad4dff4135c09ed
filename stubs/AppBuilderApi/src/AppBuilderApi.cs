// STAND-IN for AppBuilderApi (outside the repository; no part holds it): the older camera editor
// (005 ChannelSettingsEditor.Initialize) hands it the login of the server the configurator is connected to. The
// stand-in keeps that login for the session; it talks to nothing. The newer configurator hands the plug-ins the
// server through PluginManager.ClientToolSet instead (005 ConfiguratorConstructor).
using Gardalor.Config;

namespace AppBuilderSdk
{
    public static class AppBuilderApi
    {
        private static IUserCredentials _credentials;

        public static void Initialize(IUserCredentials credentials)
        {
            _credentials = credentials;
        }
    }
}
