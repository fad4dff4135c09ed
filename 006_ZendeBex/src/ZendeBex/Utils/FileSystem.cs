using System;
using System.Collections.Generic;
using System.IO;

namespace ZendeBex.Utils
{
    class FileSystem
    {

        /// <summary>
        /// Удалить все содержимое директории
        /// </summary>
        /// <param name="path"></param>
        public static void ClearDirectory(string path)
        {
            // An empty path throws, and a missing directory is a no-op; the directory itself is
            // kept.
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            if (!Directory.Exists(path))
                return;

            var di = new DirectoryInfo(path);

            foreach (var file in di.GetFiles())
            {
                // Throws on read-only or locked files, so the directory can be left partly
                // cleared.
                file.Delete();
            }
            foreach (var subDirectory in di.GetDirectories())
            {
                subDirectory.Delete(true);
            }
        }


        /// <summary>
        /// Заменить все файлы в директории dstPath на файлы из directory srcPath
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="dstPath"></param>
        /// <param name="copySubDirs"></param>
        public static void ReplaceDirectory(string srcPath, string dstPath, bool copySubDirs)
        {
            // Mirrors src into dst: dst is emptied first, so files that exist only in dst are
            // lost.
            var dir = new DirectoryInfo(srcPath);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + srcPath);
            }

            // Do we need to clear destination folder
            if (Directory.Exists(dstPath))
                ClearDirectory(dstPath);

            // If the destination directory doesn't exist, create it. 
            Directory.CreateDirectory(dstPath);

            // Get the files in the source directory and copy to the destination directory.
            var files = dir.GetFiles();
            foreach (var file in files)
            {
                var tempPath = Path.Combine(dstPath, file.Name);
                file.CopyTo(tempPath, true);
            }

            // If copying subdirectories, copy them and their contents to new location. 
            if (copySubDirs)
            {                
                var subDirs = dir.GetDirectories();
                foreach (var subdir in subDirs)
                {
                    var tempPath = Path.Combine(dstPath, subdir.Name);
                    // Each subfolder is replaced in turn, clearing whatever is at its target path.
                    ReplaceDirectory(subdir.FullName, tempPath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Копирование файлов из srcPath в dstPath (НЕ удаляет файлы из dstPath)
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="dstPath"></param>
        public static void CopyFiles(string srcPath, string dstPath)
        {
            var dir = new DirectoryInfo(srcPath);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(string.Format("Source directory does not exist or could not be found: {0}", srcPath));
            }

            if (!Directory.Exists(dstPath))
            {                
                Directory.CreateDirectory(dstPath);
            }

            var files = dir.GetFiles();
            foreach (var file in files)
            {
                var tempPath = Path.Combine(dstPath, file.Name);
                file.CopyTo(tempPath, true);
            }

            var subDirs = dir.GetDirectories();
            foreach (var subdir in subDirs)
            {
                var tempPath = Path.Combine(dstPath, subdir.Name);
                CopyFiles(subdir.FullName, tempPath);
            }
        }
    }
}
