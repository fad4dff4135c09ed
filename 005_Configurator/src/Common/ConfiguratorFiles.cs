using System.IO;
using Gardalor;

namespace Configurator.Common
{
    /// <summary>The log of what the user does in the configurator (its actions and their arguments).</summary>
    internal static class ConfiguratorUsageLogging
    {
        private static readonly IMcLogger UsageLogger = LogManager.GetLogger("ConfiguratorUsage");

        public static void LogConfiguratorAction(string action, params string[] arguments)
        {
            UsageLogger.LogInfo(arguments == null || arguments.Length == 0 ? action : action + ": " + string.Join(", ", arguments));
        }
    }

    /// <summary>The local copies of the plans' images (the configurator keeps them under the config's folder).</summary>
    internal static class Files
    {
        /// <summary>Writes the image; false when it could not be written.</summary>
        public static bool TrySaveImageAsFile(string path, byte[] image)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, image);
                return true;
            }
            catch (IOException e)
            {
                Logger.LogException(e, "TrySaveImageAsFile");
                return false;
            }
            catch (System.UnauthorizedAccessException e)
            {
                Logger.LogException(e, "TrySaveImageAsFile");
                return false;
            }
        }

        /// <summary>The image's bytes, or null when the file is missing or unreadable.</summary>
        public static byte[] TryLoadImageAsArray(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            catch (IOException e)
            {
                Logger.LogException(e, "TryLoadImageAsArray");
                return null;
            }
            catch (System.UnauthorizedAccessException e)
            {
                Logger.LogException(e, "TryLoadImageAsArray");
                return null;
            }
        }
    }

    /// <summary>The servers tab's form of the detach question: it names the channel and the kind of its binding.</summary>
    internal static class UserInteractiveServiceExtensions
    {
        public static bool CanDetachChannelFromServer(this IUserInteractiveService userInteractiveService, string channelName, string bindingType)
        {
            return userInteractiveService.CanDetachChannelFromServer();
        }
    }
}
