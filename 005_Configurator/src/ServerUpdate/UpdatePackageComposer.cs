/*
 * Assembles the files that make up an update package for one server type, taken from a folder that
 * holds an unpacked common installer. It resolves the installers named in the metadata XML for the
 * type's installation type and platform. It checks that the updater program and its common library
 * exist, writes a package metadata file into the same folder and can add the client update
 * installer. Any missing file stops the composition with an exception that carries the file's path
 * in its text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor.FileSystem;
using Gardalor.Server;
using Gardalor.ServerUpdate;
using Configurator.DisconnectModule;

namespace Configurator.ServerUpdate
{
    internal static class UpdatePackageComposer
    {
        #region константы
        #region имена файлов

        public const string CommonInstallerMetadataFileName = "CommonInstallerMetadata.xml";

        public const string UpdaterCommonFileName = "UpdaterCommon.dll";

        /// <summary>
        /// Computed once from ProductManager names when the class is first used.
        /// </summary>
        public static readonly string UpdaterExeFileName = $"{ProductManager.UpdaterName}.exe";

        public static readonly string ClientUpdateInstallerFileName = $"{ProductManager.ProductName}ClientUpdate Installer.exe";
        #endregion
        #endregion

        #region public методы

        /// <summary>
        /// Checks run in a fixed order: installers, updater, common library, metadata, client
        /// installer. The metadata file is written into directoryWithFiles before the client
        /// installer check, so it stays there even when that check throws. The returned sequence
        /// keeps the same order and is lazy, so each enumeration creates new FileWrapper objects
        /// for the same paths.
        /// </summary>
        public static IEnumerable<IFileWrapper> GetFilesForUpdatePackage(IDirectoryWrapper directoryWithFiles, bool withClientUpdate, UpdatePackageMetadata updatePackageMetadata)
        {
            var serverType = updatePackageMetadata.ServerType;
            var installerPathList = GetInstallerPathByServerType(directoryWithFiles, serverType);
            foreach (var installerPath in installerPathList)
            {
                if (!File.Exists(installerPath))
                {
                    throw new ArgumentNullException($"В папке с полным пакетом обновлений серверов не был найден требуемый инсталятор. '{installerPath}'.");
                }
            }

            var updaterFile = directoryWithFiles.GetFile(UpdaterExeFileName);
            if (!updaterFile.IsExist)
            {
                throw new ArgumentNullException($"В папке с полным пакетом обновлений серверов не была найдена программа обновления. '{updaterFile.FullPath}'.");
            }

            var updaterCommonFile = directoryWithFiles.GetFile(UpdaterCommonFileName);
            if (!updaterCommonFile.IsExist)
            {
                throw new ArgumentNullException($"В папке с полным пакетом обновлений серверов не был найден файл UpdaterCommon.dll. '{updaterCommonFile.FullPath}'.");
            }

            var metaDataFile = UpdatePackageMetadataFile.CreatePackageMetadataFile(directoryWithFiles, updatePackageMetadata);
            if (!metaDataFile.IsExist)
            {
                throw new ArgumentNullException($"В папке с полным пакетом обновлений серверов не был найден файл метаданных. '{metaDataFile.FullPath}'.");
            }

            IFileWrapper clientUpdateFile = null;
            if (withClientUpdate)
            {
                clientUpdateFile = directoryWithFiles.GetFile(ClientUpdateInstallerFileName);
                if (!clientUpdateFile.IsExist)
                {
                    throw new ArgumentNullException($"В папке с полным пакетом обновлений серверов не был найден файл {ProductManager.ProductName}ClientUpdate Installer.exe. '{clientUpdateFile}'.");
                }
            }

            var required = new List<string>();
            required.AddRange(installerPathList);
            required.AddRange(new [] { updaterFile.FullPath, updaterCommonFile.FullPath, metaDataFile.FullPath });
            if (clientUpdateFile != null)
                required.Add(clientUpdateFile.FullPath);
            return required.Select(s => new FileWrapper(s));
        }

        /// <summary>
        /// Throws FileNotFoundException when CommonInstallerMetadata.xml is absent. Each name read
        /// from the XML is resolved against the folder and returned as a full path.
        /// </summary>
        private static List<string> GetInstallerPathByServerType(IDirectoryWrapper unpackedCommonInstallerFilesDir, ServerType serverType)
        {
            var reader = new CommonInstallerMetadataFileReader(unpackedCommonInstallerFilesDir.GetFile(CommonInstallerMetadataFileName));
            return reader.GetInstallerNamesForServerType(serverType).Select(s => unpackedCommonInstallerFilesDir.GetFile(s).FullPath).ToList();
        }
        #endregion
    }
}
