/*
 * Names, writes and reads back update package metadata files. The file name embeds the metadata's
 * string form, and the file's content is the metadata's XML form.
 */
using Gardalor.FileSystem;
using Gardalor.ServerUpdate;
using System.IO;

namespace Configurator.ServerUpdate
{
    internal static class UpdatePackageMetadataFile
    {
        public static string GetMetaDataFileName(UpdatePackageMetadata updatePackageMetadata)
        {
            return $"Update_{updatePackageMetadata}.xml";
        }

        /// <summary>
        /// Parses the metadata from the file name without its extension, e.g. a file named Pkg.zip
        /// is parsed from "Pkg". A name that does not parse gives null, while a missing file
        /// throws.
        /// </summary>
        public static UpdatePackageMetadata GetPackageMetadataOrNull(IFileWrapper packageFile)
        {
            if (!packageFile.IsExist)
            {
                throw new FileNotFoundException(packageFile.FullPath);
            }
            UpdatePackageMetadata result;
            if (UpdatePackageMetadata.TryCreateFromString(Path.GetFileNameWithoutExtension(packageFile.Name), out result))
            {
                return result;
            }
            return null;
        }

        public static IFileWrapper CreatePackageMetadataFile(IDirectoryWrapper resultDirectory, UpdatePackageMetadata updatePackageMetadata)
        {
            var metadataFileName = GetMetaDataFileName(updatePackageMetadata);
            var versionString = updatePackageMetadata.ToXmlString();
            return resultDirectory.CreateFile(metadataFileName, versionString);
        }
    }
}
