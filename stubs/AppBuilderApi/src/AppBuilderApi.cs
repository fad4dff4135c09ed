// STAND-IN for AppBuilderApi (outside the repository; no part holds it): the older camera editor
// (005 ChannelSettingsEditor.Initialize) hands it the login of the server the configurator is connected to. The
// stand-in keeps that login for the session; it talks to nothing. The newer configurator hands the plug-ins the
// server through PluginManager.ClientToolSet instead (005 ConfiguratorConstructor).
using Gardalor.Config;

namespace AppBuilderSdk
{
    public static class AppBuilderApi
    {
        private static readonly object Sync = new object();
        private static IUserCredentials _credentials;

        /// <summary>The login given last (null before the first Initialize).</summary>
        public static IUserCredentials Credentials
        {
            get { lock (Sync) return _credentials; }
        }

        public static void Initialize(IUserCredentials credentials)
        {
            lock (Sync)
                _credentials = credentials;
        }
    }
}
