/*
 * Adapts the static ArchiveHelper zip calls to IFilesArchiver, so UpdatePacketPreparer can receive
 * an archiver through its constructor. Both methods pass their arguments straight through.
 */
namespace Configurator.ServerUpdate.FileSystem
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Gardalor.FileSystem;

    internal class FileArchiver : IFilesArchiver
    {
        public Task ZipFilesAsync(IEnumerable<string> filesFullPath, string outputFileFullPath)
        {
            return ArchiveHelper.ZipFilesAsync(filesFullPath, outputFileFullPath);
        }

        public void ZipFiles(IEnumerable<string> filesFullPath, string outputFileFullPath)
        {
            ArchiveHelper.ZipFiles(filesFullPath, outputFileFullPath);
        }
    }
}
