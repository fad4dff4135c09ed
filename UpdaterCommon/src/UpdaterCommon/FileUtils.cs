using System;
using System.IO;

namespace UpdaterCommon
{
    public static class FileUtils
    {
        /// <summary>
        /// Copies every file and subfolder of srcPath over dstPath; files found only in dstPath stay. False, with
        /// the error logged, when any copy fails.
        /// </summary>
        public static bool CopyFolder(string srcPath, string dstPath)
        {
            try
            {
                Directory.CreateDirectory(dstPath);
                foreach (var file in Directory.GetFiles(srcPath))
                {
                    File.Copy(file, Path.Combine(dstPath, Path.GetFileName(file)), true);
                }
                foreach (var dir in Directory.GetDirectories(srcPath))
                {
                    if (!CopyFolder(dir, Path.Combine(dstPath, Path.GetFileName(dir))))
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, string.Format("Не удалось скопировать папку {0} в {1}", srcPath, dstPath));
                return false;
            }
        }

        /// <summary>
        /// True when some file under the folder cannot be opened for exclusive writing, as when a running process
        /// holds it. A missing folder holds no locked files.
        /// </summary>
        public static bool IsFolderContainsLockedFiles(string folderPath)
        {
            if (!Directory.Exists(folderPath))
                return false;

            foreach (var file in Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories))
            {
                try
                {
                    using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(string.Format("Файл заблокирован: {0}. {1}", file, ex.Message));
                    return true;
                }
            }
            return false;
        }
    }
}
