using System;
using System.IO;
using System.Threading.Tasks;

namespace Gardalor.Util
{
    public static class DriveHelper
    {
        /// <summary>
        /// Whether the drive is ready; false when it does not answer within <paramref name="timeoutMs"/> (a network or
        /// sleeping drive can keep the question waiting).
        /// </summary>
        public static bool IsDriveReady(DriveInfo drive, int timeoutMs)
        {
            var question = Task.Run(() => drive.IsReady);
            return question.Wait(timeoutMs) && question.Result;
        }
    }

    public static class DirectoryHelper
    {
        /// <summary>Deletes the folder with all it holds; false when it could not (it may be gone in part).</summary>
        public static bool TryDeleteDirectoryWithFiles(string path)
        {
            try
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e, "DirectoryHelper.TryDeleteDirectoryWithFiles " + path);
                return false;
            }
        }
    }
}
