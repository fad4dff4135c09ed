/*
 * Builds zipped .upkg update packages in a packages folder, one per server type of an edition, and
 * tracks which file belongs to which ServerType. SearchReadyPackages adopts a complete set already
 * on disk. PrepareAllPackagesAsync instead clears the folder and zips fresh packages from the
 * unpacked installer files, reporting progress and honoring CancelPreparing between packages.
 * PreparedPackagesVersion acts as the readiness flag, and GetPreparedPackage refuses to hand out
 * files while it is blank.
 */
namespace Configurator.ServerUpdate
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Gardalor;
    using Gardalor.FileSystem;
    using Gardalor.Server;
    using Gardalor.ServerUpdate;

    internal class UpdatePacketPreparer
    {
        /// <summary>
        /// Raised after a canceled run has cleared the packages folder.
        /// </summary>
        public event Action PreparingCanceled;

        /// <summary>
        /// Receives the percentage of packages finished after each one completes; for three
        /// packages: 33, 66, 100.
        /// </summary>
        public event Action<int> PreparingProgressChanged;

        /// <summary>
        /// Replaced on every preparation; until the first one it is null, so CancelPreparing does
        /// nothing.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private readonly IDirectoryWrapper _unpackedCommonInstallerFilesDir;

        private readonly IDirectoryWrapper _preparedPackagesDirectory;

        private readonly IFilesArchiver _filesArchiver;
        /// <summary>
        /// Maps each ServerType to its package file. Search and preparation fill it, and
        /// ClearDestinationFolder empties it.
        /// </summary>
        private readonly UpdatePackagesHolder _packagesHolder;

        /// <summary>
        /// Packages are found by this extension, and each package name is the metadata's string
        /// form plus it.
        /// </summary>
        private const string PacketExtenstion = ".upkg";

        public bool IsPackagesReady
        {
            get
            {
                // A blank or null version means no usable package set, whatever files the folder
                // holds.
                return !string.IsNullOrWhiteSpace(PreparedPackagesVersion);
            }
        }

        public ServerEditions PreparedPackegesProductType { get; private set; }

        public string PreparedPackagesVersion { get; private set; }

        /// <summary>
        /// Optional; every use is null-conditional, so logging is skipped when it is unset.
        /// </summary>
        public IMcLogger Logger { get; set; }

        /// <summary>
        /// Blocks overlapping runs. It is set before clearing and reset in the finally block even
        /// when preparation throws.
        /// </summary>
        public bool IsPreparingProcessing { get; private set; }

        public UpdatePacketPreparer(IDirectoryWrapper unpackedCommonInstallerFilesDirectory, IDirectoryWrapper preparedPackagesDirectory, IFilesArchiver filesArchiver)
        {
            _unpackedCommonInstallerFilesDir = unpackedCommonInstallerFilesDirectory;
            _preparedPackagesDirectory = preparedPackagesDirectory;
            _filesArchiver = filesArchiver;
            _packagesHolder = new UpdatePackagesHolder();
        }

        public bool SearchReadyPackages()
        {
            // Reset first so that any false return below leaves IsPackagesReady false.
            PreparedPackagesVersion = null;

            if (!_preparedPackagesDirectory.IsExist)
            {
                return false;
            }

            var packagesFiles = _preparedPackagesDirectory.GetFiles(string.Format("*{0}", PacketExtenstion));

            var liteServerTypes = AvailableServerTypes.LiteServerTypes;
            // The file count must equal the Lite type count exactly; with four Lite types, three
            // or five .upkg files end the search.
            if (packagesFiles.Length != liteServerTypes.Count)
            {
                return false;
            }

            string packagesVersion;
            ServerEditions packagesProduct;
            // Also fills _packagesHolder as files are matched.
            var isSuccessfully = TryHoldPackagesFromFiles(packagesFiles, liteServerTypes, out packagesVersion, out packagesProduct);
            if (!isSuccessfully)
            {
                return false;
            }

            PreparedPackagesVersion = packagesVersion;
            PreparedPackegesProductType = packagesProduct;

            return true;
        }

        public void ClearDestinationFolder()
        {
            // The holder is emptied even if the folder cannot be cleared afterwards.
            _packagesHolder.ClearAllPackages();

            if (!_preparedPackagesDirectory.IsExist)
            {
                // A freshly created folder is empty; this path returns before
                // PreparedPackagesVersion is reset.
                _preparedPackagesDirectory.Create();
                return;
            }
            else
            {
                try
                {
                    // Failures are only logged, so preparation continues with whatever files
                    // remain.
                    _preparedPackagesDirectory.Clear();
                }
                catch (Exception ex)
                {
                    Logger?.LogException(ex, "Не удалось удалить файл во время чистки папки пакетов обновления.");
                }
            }

            PreparedPackagesVersion = null;
        }

        public async Task PrepareAllPackagesAsync(string version, ServerEditions serverEdition, bool withClientUpdate)
        {
            // A second call while one is running returns at once, without waiting for the first.
            if (IsPreparingProcessing)
            {
                return;
            }

            IsPreparingProcessing = true;
            // Clearing first removes old files and mappings before new packages are written.
            ClearDestinationFolder();

            _cancellationTokenSource = new CancellationTokenSource();

            // Builds one metadata entry per server type of the chosen edition, each stamped with
            // the requested version. Any edition other than Lite uses the Ultra list.
            var metadatasList = (serverEdition == ServerEditions.Lite
                                 ? AvailableServerTypes.LiteServerTypes
                                 : AvailableServerTypes.UltraServerTypes).Select(type => new UpdatePackageMetadata()
                                                                                          {
                                                                                              ServerType = type,
                                                                                              Version = version
                                                                                          }).ToList();
            try
            {
                await PreparePackagesAsync(metadatasList,
                                           _unpackedCommonInstallerFilesDir,
                                           _preparedPackagesDirectory,
                                           withClientUpdate,
                                           _cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                // Every failure, including a MessageException from one package, is rethrown
                // wrapped, with the original as the inner exception.
                throw new GardalorException("Не удалось подготовить пакеты обновления", ex);
            }
            finally
            {
                IsPreparingProcessing = false;
            }

            // Cancellation leaves the version unset even if all packages were built, for example
            // when Cancel comes after the last one; IsPackagesReady then stays false.
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                PreparedPackagesVersion = version;
                PreparedPackegesProductType = serverEdition;
            }
        }

        public void CancelPreparing()
        {
            // Only signals the token; the current package finishes and the loop stops before the
            // next.
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
            }
        }

        public IFileWrapper GetPreparedPackage(ServerType serverType)
        {
            // Both failures here surface as MessageException, with different texts.
            if (!IsPackagesReady)
            {
                throw new MessageException("Отсутствуют подготовленные пакеты обновления для отправки");
            }

            if (_packagesHolder.IsPackageExists(serverType))
            {
                return _packagesHolder.GetPackage(serverType);
            }

            throw new MessageException(string.Format("Не найден подготовленный пакет для отправки на сервер. {0}", serverType));
        }

        /// <summary>
        /// Uses the first file's metadata as the reference. Every other file must parse and share
        /// its version and edition. It must also match an entry in neededServerTypes by NVR mode,
        /// installation type, OS and platform. Any read error or mismatch returns false at once.
        /// </summary>
        private bool TryHoldPackagesFromFiles(IFileWrapper[] packagesFiles,
                                              IList<ServerType> neededServerTypes,
                                              out string packagesVersion,
                                              out ServerEditions packagesServerEdition)
        {
            packagesVersion = null;
            packagesServerEdition = ServerEditions.Lite;

            // packagesFiles must be non-empty, because First throws on an empty array.
            var firstPackageFile = packagesFiles.First();
            var restPacketsFiles = packagesFiles.Skip(1);
            UpdatePackageMetadata packageMetadata;
            try
            {
                // A null result means the file is not a recognized package and is treated like a
                // read error.
                packageMetadata = UpdatePackageMetadataFile.GetPackageMetadataOrNull(firstPackageFile);
            }
            catch (Exception ex)
            {
                Logger?.LogException(ex, "Ошибка при идентификации формата пакета обновления при начальном поиске.");
                return false;
            }

            if (packageMetadata == null)
            {
                return false;
            }

            foreach (var packageFile in restPacketsFiles)
            {
                UpdatePackageMetadata updatePackageMetadata;
                try
                {
                    updatePackageMetadata = UpdatePackageMetadataFile.GetPackageMetadataOrNull(packageFile);
                }
                catch (Exception ex)
                {
                    Logger?.LogException(ex, "Ошибка при идентификации формата пакета обновления при начальном поиске.");
                    return false;
                }

                if (updatePackageMetadata == null)
                {
                    return false;
                }

                if (updatePackageMetadata.Version != packageMetadata.Version)
                {
                    return false;
                }

                if (updatePackageMetadata.ServerType.ServerEdition != packageMetadata.ServerType.ServerEdition)
                {
                    return false;
                }

                var targetServerType = updatePackageMetadata.ServerType;
                // ServerEdition is not compared here, since it was already checked against the
                // first file.
                var foundServerType = neededServerTypes.FirstOrDefault(type => type.IsNvrMode == targetServerType.IsNvrMode
                                                                               && type.InstallationType == targetServerType.InstallationType
                                                                               && type.OsType == targetServerType.OsType
                                                                               && type.Platform == targetServerType.Platform);
                if (foundServerType == null)
                {
                    return false;
                }

                // Removing the match lets one entry pair with at most one file; two files of the
                // same type fail unless that type is listed twice.
                neededServerTypes.Remove(foundServerType);
                _packagesHolder.HoldPackage(packageFile, updatePackageMetadata.ServerType);
            }

            // The first file is held last, once every other file has passed.
            _packagesHolder.HoldPackage(firstPackageFile, packageMetadata.ServerType);
            packagesVersion = packageMetadata.Version;
            packagesServerEdition = packageMetadata.ServerType.ServerEdition;
            return true;
        }

        private void OnCanceledPreparing()
        {
            // Clearing finishes before PreparingCanceled fires.
            ClearDestinationFolder();
            if (PreparingCanceled != null)
            {
                PreparingCanceled();
            }
        }

        private async Task PreparePackagesAsync(IList<UpdatePackageMetadata> updatePackageMetadatas,
                                                IDirectoryWrapper unpackedCommonInstallerFilesDirectory,
                                                IDirectoryWrapper destinationDirectory,
                                                bool withClientUpdate,
                                                CancellationToken cancellationToken)
        {
            var currentIndex = 0;
            var packagesCount = updatePackageMetadatas.Count;

            foreach (var updatePackageMetadata in updatePackageMetadatas)
            {
                currentIndex++;
                // Checked before each package, so cancellation never interrupts a zip in progress.
                // On cancel the folder is cleared and the method returns normally instead of
                // throwing.
                if (cancellationToken.IsCancellationRequested)
                {
                    OnCanceledPreparing();
                    return;
                }

                try
                {
                    var package = await CreatePackageAsync(updatePackageMetadata, unpackedCommonInstallerFilesDirectory, destinationDirectory, withClientUpdate);
                    // Held immediately, so packages built before a later failure stay mapped until
                    // the next clear.
                    _packagesHolder.HoldPackage(package, updatePackageMetadata.ServerType);
                }
                catch (Exception ex)
                {
                    // The first failing package aborts the rest; its metadata's string form goes
                    // into the message.
                    throw new MessageException(string.Format("Ошибка во время подготовки пакета обновления: {0}", updatePackageMetadata), ex);
                }

                // The percentage is truncated to an integer: with 3 packages, 1/3 gives 33, 2/3
                // gives 66 and 3/3 gives 100.
                var progressPercentage = (int)(currentIndex / (float)packagesCount * 100.0f);
                if (PreparingProgressChanged != null)
                {
                    PreparingProgressChanged(progressPercentage);
                }
            }
        }

        private async Task<IFileWrapper> CreatePackageAsync(UpdatePackageMetadata updatePackageMetadata,
                                                            IDirectoryWrapper unpackedCommonInstallerFilesDirectory,
                                                            IDirectoryWrapper destinationDirectory,
                                                            bool withClientUpdate)
        {
            // Checked for each package, so a missing source folder fails the very first one.
            if (!unpackedCommonInstallerFilesDirectory.IsExist)
            {
                throw new MessageException("Не удалось найти папку с полным пакетом обнвлений серверов");
            }

            var filesForPacket = UpdatePackageComposer.GetFilesForUpdatePackage(unpackedCommonInstallerFilesDirectory, withClientUpdate, updatePackageMetadata);

            // The package goes directly into the destination folder.
            var packageFileName = updatePackageMetadata + PacketExtenstion;
            var packageFullPath = System.IO.Path.Combine(destinationDirectory.FullPath, packageFileName);

            return await ZipFilesAsync(filesForPacket, packageFullPath);
        }

        private async Task<IFileWrapper> ZipFilesAsync(IEnumerable<IFileWrapper> files, string outputFileFullPath)
        {
            // This projection is lazy; the paths are read only when the archiver enumerates them.
            var filesFullPath = files.Select(info => info.FullPath);
            try
            {
                await _filesArchiver.ZipFilesAsync(filesFullPath, outputFileFullPath);
            }
            catch (Exception ex)
            {
                throw new MessageException("Не удалось создать архив пакета обновления.", ex);
            }

            // A missing archive after a zip call that succeeded still counts as a failure.
            if (!System.IO.File.Exists(outputFileFullPath))
            {
                throw new MessageException("По не известной причине, архив с пакетом обновления не был создан.");
            }

            return new FileWrapper(outputFileFullPath);
        }
    }
}
