/*
 * Tracks whether a server installation has an update ready and runs an external updater executable
 * to apply it or to roll back to an earlier backup. The constructor reads the package version
 * found in the Update folder and any saved updater exit code, then sets the starting state.
 * GetUpdateInfo re-reads package and backup versions under _syncRoot, adjusts the state and
 * returns a snapshot. ApplyUpdate and RevertServer each start the updater with a different
 * argument, block until it exits and turn its exit code into a ServerUpdateErrors value. Backup
 * folders are picked by the leading number in their underscore-separated names, and the "previous"
 * backup is the one numbered one below the highest.
 */
using System;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Server;
using Gardalor.ServerUpdate;

public class HikUpdateManager : Gardalor.IService, HostKey, IServerUpdateInfoReader
{
	/// <summary>
	/// _installationTypeReader and _serverInfoProvider must be assigned before GetDownloadedVersion
	/// runs, because reading a package calls GetServerType, which uses both.
	/// </summary>
	public HikUpdateManager(ISingleServerConfigReader serverConfigReader, ConfigKey serverStatusService, IpDevicePackInfo ipDevicePackInfo, ArchiveStore platformServicesProvider, InstallationTypeBase installationTypeReader, IServerReserving serverReserving)
	{
		this._logger = ErrorLog.GetLogger("McfUpdateManager");
		this._installationTypeReader = installationTypeReader;
		var serverUpdatingOperations = new ServerUpdateDependencies(serverConfigReader, serverStatusService, ipDevicePackInfo, platformServicesProvider, serverReserving);
		this._serverInfoProvider = new LocalServerInfoProvider(serverUpdatingOperations);
		this._updateDirectory = System.IO.Path.Combine(AppPaths.GetAppDirectory(), "Update");
		this._downloadedVersion = this.GetDownloadedVersion();
		// An empty version means no single valid package is in the Update folder, so the state
		// starts as BaseVersion; otherwise it starts as UpdateExist.
		this._updateState = (string.IsNullOrEmpty(this._downloadedVersion) ? ServerUpdateStates.BaseVersion : ServerUpdateStates.UpdateExist);
		// ReadSavedUpdateError deletes the error file after reading it, so a saved exit code is
		// picked up only by the first instance that reads it.
		this._updateError = this.ReadSavedUpdateError();
		this.LogStatus("(constructor)");
	}

	/// <summary>
	/// Fields are copied under the lock and logged after it is released, so logger I/O never runs
	/// while _syncRoot is held; the revert version is logged under the PackageVersion label.
	/// </summary>
	public void LogStatus(string caller)
	{
		string downloadedVersion;
		string revertVersion;
		ServerUpdateStates updateState;
		ServerUpdateErrors updateError;
		lock (this._syncRoot)
		{
			downloadedVersion = this._downloadedVersion;
			revertVersion = this._revertVersion;
			updateState = this._updateState;
			updateError = this._updateError;
		}
		this._logger.LogInfo(caller + ": State = " + updateState.ToString() + "; NewVersion = " + downloadedVersion + "; PackageVersion = " + revertVersion + ", Error = " + updateError.ToString());
	}

	public ServerUpdateStates GetUpdateState()
	{
		ServerUpdateStates updateState;
		lock (this._syncRoot)
		{
			updateState = this._updateState;
		}
		return updateState;
	}

	public string GetUpdateDirectory()
	{
		return this._updateDirectory;
	}

	/// <summary>
	/// Setting any state also clears the recorded error, so an earlier failure is no longer
	/// reported after a manual state change.
	/// </summary>
	public void SetServerUpdateState(ServerUpdateStates updateState)
	{
		lock (this._syncRoot)
		{
			this._updateState = updateState;
			this._updateError = ServerUpdateErrors.None;
		}
	}

	/// <summary>
	/// Blocks the caller until the updater process exits. A missing updater rethrows
	/// FileNotFoundException with UpdateProcessFailed; any other exception, including the wrapped
	/// start and wait failures below, reaches the general catch, which records Unknown and throws a
	/// new UpdateException.
	/// </summary>
	public void ApplyUpdate()
	{
		try
		{
			this._updateState = ServerUpdateStates.Running;
			this._updateError = ServerUpdateErrors.None;
			this.LogStatus("InstallUpdateInternal");
			lock (this._syncRoot)
			{
				// The updater is taken from the Update folder, that is, from the newly downloaded
				// package.
				string path = System.IO.Path.Combine(this.GetUpdateDirectory(), string.Format("{0}.exe", ServerUpdateConstants.UpdaterName));
				if (!System.IO.File.Exists(path))
				{
					this._logger.LogError("FatalError: updateBootstrapper exe not found");
					throw new System.IO.FileNotFoundException(path);
				}
				System.Diagnostics.Process updateProcess;
				try
				{
					updateProcess = System.Diagnostics.Process.Start(path, "-safeserverupdate");
					if (updateProcess == null)
					{
						this._updateError = ServerUpdateErrors.UpdateProcessFailed;
						throw new UpdateException("Unable to start update process");
					}
					updateProcess.WaitForExit();
				}
				catch (Exception ex)
				{
					this._logger.LogError("Error while instaling update");
					throw new UpdateException("Error while instaling update", ex);
				}
				// Only reached when the updater ran to completion; for example, exit code 4
				// records InstallFailed and 0 records None.
				this._updateError = this.ToUpdateError(updateProcess.ExitCode);
			}
		}
		catch (System.IO.FileNotFoundException ex)
		{
			this._updateError = ServerUpdateErrors.UpdateProcessFailed;
			this._logger.LogException(ex, "FatalError");
			throw;
		}
		catch (Exception ex)
		{
			this._updateError = ServerUpdateErrors.Unknown;
			this._logger.LogException(ex, "FatalError");
			throw new UpdateException("Fatal error while running server update", ex);
		}
		finally
		{
			this.LogStatus("InstallUpdateInternal()::End");
		}
	}

	/// <summary>
	/// Returns without changing state or error when no previous backup folder is found. The updater
	/// is started from that backup folder with the revert argument.
	/// </summary>
	public void RevertServer()
	{
		try
		{
			string backupDirectory = this.GetPreviousBackupDirectory();
			if (string.IsNullOrWhiteSpace(backupDirectory))
			{
				return;
			}
			this._updateState = ServerUpdateStates.Revert;
			this._updateError = ServerUpdateErrors.None;
			this.LogStatus("RevertToPreviousVersion");
			lock (this._syncRoot)
			{
				string updaterPath = System.IO.Path.Combine(backupDirectory, string.Format("{0}.exe", ServerUpdateConstants.UpdaterName));
				if (!System.IO.File.Exists(updaterPath))
				{
					throw new System.IO.FileNotFoundException(updaterPath);
				}
				System.Diagnostics.Process process = System.Diagnostics.Process.Start(updaterPath, "-serverrevert");
				// Unlike ApplyUpdate, a process that cannot be started only records
				// UpdateProcessFailed and does not throw.
				if (process == null)
				{
					this._updateError = ServerUpdateErrors.UpdateProcessFailed;
				}
				else
				{
					process.WaitForExit();
					this._updateError = this.ToUpdateError(process.ExitCode);
				}
			}
		}
		catch (System.IO.FileNotFoundException ex)
		{
			this._updateError = ServerUpdateErrors.UpdateProcessFailed;
			this._logger.LogException(ex, "FatalError");
			throw;
		}
		catch (Exception ex)
		{
			this._updateError = ServerUpdateErrors.Unknown;
			this._logger.LogException(ex, "FatalError");
			throw new UpdateException("Fatal error while running server revert", ex);
		}
		finally
		{
			this.LogStatus("RevertToPreviousVersion()::End");
		}
	}

	/// <summary>
	/// The file holds the updater's exit code as text; it is parsed as an integer, deleted, then
	/// mapped through ToUpdateError.
	/// </summary>
	private ServerUpdateErrors ReadSavedUpdateError()
	{
		string errorFilePath = System.IO.Path.Combine(AppPaths.GetConfigFolder(), "SystemUpdateError.err");
		if (System.IO.File.Exists(errorFilePath))
		{
			int exitCode = int.Parse(System.IO.File.ReadAllText(errorFilePath));
			System.IO.File.Delete(errorFilePath);
			return this.ToUpdateError(exitCode);
		}
		return ServerUpdateErrors.None;
	}

	/// <summary>
	/// Versions are read from disk again on every call, so packages or backups added or removed
	/// after construction are reflected here.
	/// </summary>
	public ServerUpdateInfo GetUpdateInfo()
	{
		try
		{
			ServerInfo serverInfo = this._serverInfoProvider.GetEnteredServerInfo();
			lock (this._syncRoot)
			{
				this._downloadedVersion = this.GetDownloadedVersion();
				this._revertVersion = this.GetRevertVersion();
				// A backup with the same version as the running server offers nothing to revert
				// to, so it is cleared; with an empty revert version IsRevertPossible becomes
				// false.
				if (this._revertVersion.Equals(serverInfo.ServerVersion, StringComparison.InvariantCultureIgnoreCase))
				{
					this._revertVersion = string.Empty;
				}
				// Unless a reboot is pending, the state drops to BaseVersion when there is no
				// valid package or the package version equals the running version; for example,
				// server "2.1" and package "2.1" give BaseVersion. This comparison is ordinal and
				// case-sensitive, unlike the one above.
				if (this._updateState != ServerUpdateStates.Reboot && (string.IsNullOrWhiteSpace(this._downloadedVersion) || string.CompareOrdinal(serverInfo.ServerVersion, this._downloadedVersion) == 0))
				{
					this._updateState = ServerUpdateStates.BaseVersion;
				}
				// A run or revert that recorded an error is reported as UpdateExist instead of
				// still appearing in progress.
				if (this._updateError != ServerUpdateErrors.None && (this._updateState == ServerUpdateStates.Running || this._updateState == ServerUpdateStates.Revert))
				{
					this._updateState = ServerUpdateStates.UpdateExist;
				}
				ServerUpdateInfo newUpdateInfo = new ServerUpdateInfo();
				newUpdateInfo.ServerId = serverInfo.ServerId;
				newUpdateInfo.ServerName = serverInfo.ServerName;
				newUpdateInfo.ServerVersion = serverInfo.ServerVersion;
				newUpdateInfo.ServerType = this.GetServerType();
				newUpdateInfo.ServerUpdateState = this._updateState;
				newUpdateInfo.DownloadedUpdateVersion = this._downloadedVersion;
				newUpdateInfo.RevertVersion = this._revertVersion;
				newUpdateInfo.IsRevertPossible = !string.IsNullOrEmpty(this._revertVersion);
				newUpdateInfo.Error = this._updateError;
				ServerUpdateInfo serverUpdateInfo = newUpdateInfo;
				string serializedInfo = ObjectSerializer.Serialize<ServerUpdateInfo>(serverUpdateInfo);
				this._logger.LogInfo("ServerUpdateInfo = " + serializedInfo);
				return serverUpdateInfo;
			}
		}
		catch (Exception ex)
		{
			this._logger.LogException(ex, "Error while trying exit SS from INITIALIZED mode");
			throw new UpdateException("Error while trying exit SS from INITIALIZED mode", ex);
		}
		finally
		{
			this.LogStatus("GetServerUpdateInfo()::End");
		}
	}

	/// <summary>
	/// Builds the type that package metadata must match: any edition other than Pro counts as
	/// Standard, any OS not detected as Windows counts as Linux, and the platform follows the
	/// bitness of the current process.
	/// </summary>
	private ServerType GetServerType()
	{
		try
		{
			ProductEditions productEditions = LicenseCheckHelper.DetermineProductEdition(this._serverInfoProvider.GetEnteredServerInfo().LicenseParameters);
			return new ServerType
			{
				InstallationType = this._installationTypeReader.GetInstallationType(),
				OsType = OsVersionChecker.IsWindows(Environment.OSVersion) ? Gardalor.OSType.Windows : Gardalor.OSType.Linux,
				ServerEdition = ((productEditions == ProductEditions.Pro) ? ServerEditions.Pro : ServerEditions.Standard),
				IsNvrMode = Gardalor.CommandLineArgs.Create().NvrFlag,
				Platform = (Environment.Is64BitProcess ? Platforms.X64 : Platforms.X86)
			};
		}
		catch (Exception ex)
		{
			throw new UpdateException("Error while GetServerType()", ex);
		}
	}

	private string GetDownloadedVersion()
	{
		return this.ReadPackageVersion(this.GetUpdateDirectory());
	}

	private string GetRevertVersion()
	{
		string backupDirectory = this.GetPreviousBackupDirectory();
		if (string.IsNullOrWhiteSpace(backupDirectory))
		{
			return string.Empty;
		}
		return this.ReadPackageVersion(backupDirectory);
	}

	/// <summary>
	/// Looks up the backup numbered one below the latest; for example, a latest folder starting
	/// "12_" leads to a search for 11. Any exception along the way yields an empty string, and
	/// FindBackupDirectory can return null, so callers test with IsNullOrWhiteSpace.
	/// </summary>
	private string GetPreviousBackupDirectory()
	{
		try
		{
			string latestBackupDirectory = this.GetLatestBackupDirectory();
			if (string.IsNullOrWhiteSpace(latestBackupDirectory))
			{
				return string.Empty;
			}
			int version = this.GetBackupVersion(latestBackupDirectory) - 1;
			return this.FindBackupDirectory(version);
		}
		catch (Exception)
		{
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns an empty string when the folder is missing, when it holds zero or several *.McUpdate
	/// files, or when the package was built for a different server type.
	/// </summary>
	private string ReadPackageVersion(string directory)
	{
		if (!System.IO.Directory.Exists(directory))
		{
			return string.Empty;
		}
		System.IO.FileInfo[] files = new System.IO.DirectoryInfo(directory).GetFiles("*.McUpdate");
		if (files.Length != 1)
		{
			return string.Empty;
		}
		// The single package file is read as XML metadata, which supplies both the target server
		// type and the version.
		UpdatePackageMetadata updatePackageMetadata = UpdatePackageMetadata.CreateFromXmlString(System.IO.File.ReadAllText(files[0].FullName));
		if (!this.IsPackageForThisServer(updatePackageMetadata))
		{
			this._logger.LogInfo("Invalid update. Server type (by update package) != ServerType");
			return string.Empty;
		}
		return updatePackageMetadata.Version;
	}

	private bool IsPackageForThisServer(UpdatePackageMetadata packageMetadata)
	{
		ServerType currentServerType = this.GetServerType();
		ServerType serverType = packageMetadata.ServerType;
		return currentServerType.Equals(serverType);
	}

	/// <summary>
	/// Exit codes without a case, such as 2, 3, 6 or 7, map to Unknown, the same as 1.
	/// </summary>
	private ServerUpdateErrors ToUpdateError(int exitCode)
	{
		switch (exitCode)
		{
		case 0:
			return ServerUpdateErrors.None;
		case 1:
			return ServerUpdateErrors.Unknown;
		case 4:
			return ServerUpdateErrors.InstallFailed;
		case 5:
			return ServerUpdateErrors.RevertFailed;
		case 8:
			return ServerUpdateErrors.ServerNotRevertable;
		case 9:
			return ServerUpdateErrors.UpdatePackageInvalid;
		case 10:
			return ServerUpdateErrors.ServiceStartFailed;
		default:
			return ServerUpdateErrors.Unknown;
		}
	}

	/// <summary>
	/// Starts from the first folder whose name has four parts and replaces it whenever
	/// IsNewerBackup finds a higher one; returns null when no folder matches.
	/// </summary>
	private string GetLatestBackupDirectory()
	{
		string backupRoot = AppPaths.GetUpdateBackupFolder();
		string[] directories = System.IO.Directory.GetDirectories(backupRoot);
		string latestDirectory = System.Linq.Enumerable.FirstOrDefault<string>(directories, new Func<string, bool>(this.IsBackupDirectory));
		if (string.IsNullOrWhiteSpace(latestDirectory))
		{
			return null;
		}
		foreach (string directory in directories)
		{
			if (this.IsBackupDirectory(directory) && this.IsNewerBackup(directory, latestDirectory))
			{
				latestDirectory = directory;
			}
		}
		return System.IO.Path.Combine(backupRoot, latestDirectory);
	}

	/// <summary>
	/// Only the count of underscore-separated parts is checked: "12_a_b_c" qualifies, while "12_a"
	/// and "12_a_b_c_d" do not. Whether the first part is numeric is not checked here.
	/// </summary>
	private bool IsBackupDirectory(string directory)
	{
		string fileName = System.IO.Path.GetFileName(directory);
		if (string.IsNullOrWhiteSpace(fileName))
		{
			return false;
		}
		string[] nameParts = fileName.Split(new char[]
		{
			'_'
		});
		return nameParts.Length == 4;
	}

	/// <summary>
	/// The first underscore-separated part must parse as an integer, otherwise an exception is
	/// thrown; GetPreviousBackupDirectory catches it and treats it as no backup.
	/// </summary>
	private int GetBackupVersion(string directory)
	{
		string fileName = System.IO.Path.GetFileName(directory);
		if (string.IsNullOrWhiteSpace(fileName))
		{
			throw new Exception("backupDir == null");
		}
		string[] nameParts = fileName.Split(new char[]
		{
			'_'
		});
		if (nameParts.Length < 1)
		{
			throw new Exception("server backup dir format error");
		}
		int version;
		if (!int.TryParse(System.Linq.Enumerable.First<string>(nameParts), out version))
		{
			throw new Exception("backupDir.version format error");
		}
		return version;
	}

	/// <summary>
	/// Returns the first four-part folder whose number matches, or null when none does. A four-part
	/// folder with a non-numeric prefix throws from GetBackupVersion while scanning.
	/// </summary>
	private string FindBackupDirectory(int version)
	{
		string[] directories = System.IO.Directory.GetDirectories(AppPaths.GetUpdateBackupFolder());
		if (string.IsNullOrWhiteSpace(System.Linq.Enumerable.FirstOrDefault<string>(directories)))
		{
			return null;
		}
		foreach (string directory in directories)
		{
			if (this.IsBackupDirectory(directory) && this.GetBackupVersion(directory) == version)
			{
				return directory;
			}
		}
		return null;
	}

	/// <summary>
	/// Compares numerically when both prefixes parse, so "10" is newer than "9". Otherwise it falls
	/// back to a case-insensitive ordinal string comparison, where "abc" counts as newer than "9"
	/// because 'a' sorts after '9'.
	/// </summary>
	private bool IsNewerBackup(string directory, string otherDirectory)
	{
		string fileName = System.IO.Path.GetFileName(directory);
		string otherFileName = System.IO.Path.GetFileName(otherDirectory);
		if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(otherFileName))
		{
			return false;
		}
		string version = System.Linq.Enumerable.First<string>(fileName.Split(new char[]
		{
			'_'
		}));
		string otherVersion = System.Linq.Enumerable.First<string>(otherFileName.Split(new char[]
		{
			'_'
		}));
		int number;
		int otherNumber;
		if (int.TryParse(version, out number) && int.TryParse(otherVersion, out otherNumber))
		{
			return number > otherNumber;
		}
		return string.Compare(version, otherVersion, StringComparison.OrdinalIgnoreCase) > 0;
	}

	private const string SafeServerUpdateArg = "-safeserverupdate";

	private const string ServerRevertArg = "-serverrevert";

	private readonly InstallationTypeBase _installationTypeReader;

	private readonly Gardalor.IMcLogger _logger;

	private readonly LocalServerInfoProvider _serverInfoProvider;

	private readonly string _updateDirectory;

	/// <summary>
	/// Empty when the Update folder has no single package for this server type.
	/// </summary>
	private string _downloadedVersion;

	private ServerUpdateStates _updateState;

	/// <summary>
	/// Stays null until GetUpdateInfo first runs, then becomes empty when no usable previous backup
	/// exists.
	/// </summary>
	private string _revertVersion;

	/// <summary>
	/// Guards the state, error and version fields shared by the status, update and revert methods.
	/// </summary>
	private readonly object _syncRoot = new object();

	private ServerUpdateErrors _updateError;
}
