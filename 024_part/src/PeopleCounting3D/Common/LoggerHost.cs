using Gardalor;

namespace PeopleCounting3D.Common
{
    /// <summary>The log of the program that loaded the 3D counter; null until its common plug-in is initialized.</summary>
    public static class LoggerHost
    {
        public static IMcLogMgr GetLogger() => PluginHostContext.LogManager;
    }
}
