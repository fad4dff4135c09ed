using System.IO;

namespace Gardalor.FileSystem
{
    /// <summary>A file as the update packer works with it (FileWrapper).</summary>
    internal interface IFileWrapper
    {
        string Name { get; }

        string FullPath { get; }

        string Extension { get; }

        bool IsExist { get; }

        void Delete();

        bool TryDelete();

        void WriteAllText(string content);

        string[] ReadAllLines();

        Stream CreateStreamForRead();
    }

    /// <summary>A folder as the update packer works with it (DirectoryWrapper).</summary>
    internal interface IDirectoryWrapper
    {
        bool IsExist { get; }

        string Name { get; }

        string FullPath { get; }

        IFileWrapper[] GetFiles();

        IFileWrapper[] GetFiles(string filter);

        string[] GetFilesPath();

        string[] GetFilesPath(string filter);

        IFileWrapper CreateFile(string fileName, string content);

        IFileWrapper GetFile(string fileName);

        void Clear();

        void Delete();

        bool TryClear();

        bool TryDelete();

        void Create();

        bool TryCreate();
    }
}

namespace Gardalor.FileSystem
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>Packs files into one archive (FileArchiver).</summary>
    internal interface IFilesArchiver
    {
        Task ZipFilesAsync(IEnumerable<string> filesFullPath, string outputFileFullPath);

        void ZipFiles(IEnumerable<string> filesFullPath, string outputFileFullPath);
    }

    internal static class DirectoryInfoExtensions
    {
        /// <summary>The size in bytes of all the files of the folder and its sub-folders.</summary>
        public static long RecursiveFilesSize(this DirectoryInfo directory)
        {
            return directory.EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
        }
    }
}
