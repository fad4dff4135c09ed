/*
 * Copies a fixed set of configuration paths into several backup folders: one under the program
 * data root and one on each qualifying archive drive. The public entry point takes an instance
 * lock and checks its inputs. It then gathers four inputs in turn: a timestamp, the eight paths to
 * save, the source path, and the list of logic-drive config paths. It hands them, one folder at a
 * time, to a new BackupJob. Drive settings are read only through the static wrappers at the
 * bottom. Any failure is logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Gardalor.Config;

internal class BackupSaver
{
	/// <summary>
	/// Per-instance lock: concurrent calls on the same BackupSaver run one after another, while
	/// separate instances do not block each other.
	/// </summary>
	private readonly object syncRoot = CreateLockObject();

	public void SaveBackupsInProgramDataAndInLogicDrives(Guid serverId, ServerSettings serverSettings)
	{
		object lockObject = syncRoot;
		// Monitor.Enter with a ref flag inside the try means the finally releases the lock only if
		// it was actually acquired.
		bool lockTaken = false;
		try
		{
			Monitor.Enter(lockObject, ref lockTaken);
			try
			{
				// A null settings object, an empty id or a null drive list makes the call do
				// nothing; both helpers below enumerate archiveDrivesList, so it must be non-null.
				if (serverSettings != null && serverId != Guid.Empty && serverSettings.archiveDrivesList != null)
				{
					// Captured once so every BackupJob in this pass is stamped with the same time.
					DateTime now = DateTime.Now;
					List<string> fileNamesToSave = GetFileNamesToSave();
					string sourceArchivePath = GetSourceArchivePath();
					List<string> restorePathsToLogicDrives = GetServerLogicDrivesConfigsList(serverSettings);
					// Jobs run one after another; an exception from one job skips the remaining
					// folders and ends up in the catch below.
					using (IEnumerator<string> enumerator = GetBackupsFolders(serverSettings).GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							string backupFolder = enumerator.Current;
							new BackupJob(now, backupFolder, serverId, fileNamesToSave, restorePathsToLogicDrives, sourceArchivePath).Run();
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, so the caller gets no signal that backups
				// failed.
				ErrorLog.LogException(ex, Module.u<string>(1248742803u));
			}
		}
		finally
		{
			if (lockTaken)
			{
				ExitLock(lockObject);
			}
		}
	}

	private IEnumerable<string> GetBackupsFolders(ServerSettings srvSettings)
	{
		// The program data folder is always first, so the list has at least one entry even when no
		// drive qualifies.
		List<string> backupFolders = new List<string> { GetProgramDataFolder() };
		foreach (ArchiveDriveSettings archiveDrives in srvSettings.archiveDrivesList)
		{
			try
			{
				// A drive qualifies only if the combined path is valid, its status is Online and
				// its type is Fixed; an online removable drive is skipped here.
				if (IsValidPath(CombinePaths(CombinePaths(GetDriveName(archiveDrives), GetDrivePath(archiveDrives)), Module.v<string>(3516197791u))) && GetDriveStatus(archiveDrives) == ArchiveDriveStatus.Online && GetDriveType(archiveDrives) == DriveType.Fixed)
				{
					backupFolders.Add(CombinePaths(CombinePaths(GetDriveName(archiveDrives), GetDrivePath(archiveDrives)), Module.v<string>(3436874088u)));
				}
			}
			catch (Exception ex)
			{
				// A failure on one drive is logged and the loop moves on to the next drive.
				ErrorLog.LogException(ex, Module.u<string>(2763737020u));
			}
		}
		return backupFolders;
	}

	private List<string> GetServerLogicDrivesConfigsList(ServerSettings srvSettings)
	{
		List<string> logicDriveConfigPaths = new List<string>();
		foreach (ArchiveDriveSettings archiveDrives in srvSettings.archiveDrivesList)
		{
			try
			{
				// Unlike GetBackupsFolders there is no drive-type check, so an online removable
				// drive with a valid path is included here but gets no backup folder.
				string logicDriveConfigPath = CombinePaths(CombinePaths(GetDriveName(archiveDrives), GetDrivePath(archiveDrives)), Module.y<string>(1982662052u));
				if (IsValidPath(logicDriveConfigPath) && GetDriveStatus(archiveDrives) == ArchiveDriveStatus.Online)
				{
					logicDriveConfigPaths.Add(logicDriveConfigPath);
				}
			}
			catch (Exception ex)
			{
				ErrorLog.LogException(ex, Module.w<string>(377002438u));
			}
		}
		return logicDriveConfigPaths;
	}

	private List<string> GetFileNamesToSave()
	{
		// The eight paths are always returned in this fixed order.
		return new List<string>(new string[8]
		{
			GetDefaultFolder1(),
			GetDefaultFolder2(),
			GetDefaultFolder3(),
			GetDefaultFolder4(),
			GetDefaultFolder5(),
			GetDefaultFolder6(),
			GetDefaultFolder7(),
			GetDefaultFolder8()
		});
	}

	private string GetSourceArchivePath()
	{
		return GetConfigFileName();
	}

	/// <summary>
	/// Static one-line wrappers below keep every external call in one place.
	/// </summary>
	internal static void ExitLock(object lockObject)
	{
		Monitor.Exit(lockObject);
	}

	internal static string GetProgramDataFolder()
	{
		return AppPaths.GetDefaultRootFolder();
	}

	internal static string GetDriveName(ArchiveDriveSettings settings)
	{
		return settings.DriveName;
	}

	internal static string GetDrivePath(ArchiveDriveSettings settings)
	{
		return settings.Path;
	}

	internal static string CombinePaths(string first, string second)
	{
		return Path.Combine(first, second);
	}

	internal static bool IsValidPath(string path)
	{
		return FileOps.IsValidPath(path);
	}

	internal static ArchiveDriveStatus GetDriveStatus(ArchiveDriveSettings settings)
	{
		return settings.DriveStatus;
	}

	internal static DriveType GetDriveType(ArchiveDriveSettings settings)
	{
		return settings.DriveType;
	}

	internal static string GetDefaultFolder1()
	{
		return AppPaths.GetConfigFolder1();
	}

	internal static string GetDefaultFolder2()
	{
		return AppPaths.GetConfigFolder2();
	}

	internal static string GetDefaultFolder3()
	{
		return AppPaths.GetConfigFolder3();
	}

	internal static string GetDefaultFolder4()
	{
		return AppPaths.GetConfigFolder4();
	}

	internal static string GetDefaultFolder5()
	{
		return AppPaths.GetConfigFolder5();
	}

	internal static string GetDefaultFolder6()
	{
		return AppPaths.GetConfigFolder6();
	}

	internal static string GetDefaultFolder7()
	{
		return AppPaths.GetConfigFolder7();
	}

	internal static string GetDefaultFolder8()
	{
		return AppPaths.GetConfigFolder8();
	}

	internal static string GetConfigFileName()
	{
		return AppPaths.GetConfigFolder();
	}

	internal static object CreateLockObject()
	{
		return new object();
	}
}
