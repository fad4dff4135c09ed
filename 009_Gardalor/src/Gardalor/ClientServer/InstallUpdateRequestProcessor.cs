/*
 * Receives an update archive from an authorized client in one or more packets and writes it to a
 * working folder under the temp directory. On the last packet it extracts the archive there and
 * checks that the updater executable and the "New" folder exist. It then starts the updater with
 * arguments that name the source, backup and destination folders. The watchdog is stopped at the
 * start of every packet and restarted on each failure path. A ServerTransferComplete item in the
 * queue is what the client receives back. After a successful launch, _Release kills the related
 * processes and terminates this server.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Threading;

namespace Gardalor.ClientServer
{
	[RequestProcessorRegInfo( NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true )]
	class InstallUpdateRequestProcessor : StreamedRequestProcessor<InstallUpdateRequest, object>
	{
		private readonly AppTerminator _appTerminator;
		private readonly Config.IAuthorizator _authorizator;
		private readonly IWatchdogService _watchdogService;
		private readonly ManagedProcessService _managedProcessService;
		private readonly PlatformEnvironmentService _platformEnvironmentService;
        /// <summary>
        /// Working folder for the update, fixed at construction. The first packet deletes and
        /// recreates it, and it then holds the archive, the extracted files and the backup copy.
        /// </summary>
        private readonly string _updaterPath;
        /// <summary>
        /// Subfolders of _updaterPath: the extracted archive must contain "New", and the server
        /// folder is copied into "Backup". ArgString passes both folders to the updater.
        /// </summary>
        internal const string UpdaterNewVersionFolderName = "New";
        internal const string UpdaterBackupVersionFolderName = "Backup";

		public override string ToString()
		{
			return "InstallUpdateRequestProcessor";
		}

		/// <summary>
		/// Builds a new array on every read. _Release uses it only after a successful launch.
		/// </summary>
		private string[] ProcessesToKill
		{
            get
            {
                return new[]
                {
                    UpdaterConstants.ServerProcessName,
                    UpdaterConstants.Configurator,
                    UpdaterConstants.ProcessNameToKill3,
                    UpdaterConstants.ProcessNameToKill4,
                    UpdaterConstants.ProcessNameToKill5,
                    UpdaterConstants.ProcessNameToKill6,
                    UpdaterConstants.ProcessNameToKill7,
                    UpdaterConstants.ProcessNameToKill8,
                    UpdaterConstants.ProcessNameToKill9,
                    UpdaterConstants.ProcessNameToKill10,
                    UpdaterConstants.ProcessNameToKill11,
                    UpdaterConstants.ProcessNameToKill12,
                    UpdaterConstants.ProcessNameToKill13,
                    UpdaterConstants.ProcessNameToKill14,
                };
            }
		}

		/// <summary>
		/// Read by the base class through queueReader, and set to null in _Release. _WorkDone stays
		/// false while it holds an unsent item.
		/// </summary>
		DataQueue<object> _queue;

        /// <summary>
        /// Set only when the updater process started. It gates the process killing and server
        /// termination in _Release, and it is the only outcome that leaves the watchdog stopped
        /// after the last packet.
        /// </summary>
        private bool _isSuccess;
        /// <summary>
        /// Refreshed at the start of every _Initialize call from the UpdaterArchive and UpdaterApp
        /// properties.
        /// </summary>
        private string _updaterArchive;
        private string _updaterApp;

	    private readonly IMcLogger _logger;

		public InstallUpdateRequestProcessor
		(
			PlatformServicesProvider platformServicesProvider,
			AppTerminator appTerminator,
			Config.IAuthorizator authorizator,
			IWatchdogService watchdogService
		)
		{
		    // For example, if the temp path is C:\Temp, the working folder is C:\Temp joined with
		    // UpdaterConstants.UpdaterServerName.
		    _updaterPath = Path.Combine(Path.GetTempPath(), UpdaterConstants.UpdaterServerName);
            _logger = Logger.CreateDefaultLogger();

            _platformEnvironmentService = platformServicesProvider.OpenEnvironmentService();
			_managedProcessService = platformServicesProvider.OpenManagedProcessService();

            //we get problems in get_Count of queue otherwise
			MaxSentObjects = 5;
            
            // A growable queue. Each request enqueues at most one completion item: either an
            // acknowledgement for a non-last packet or the notice after a successful launch.
            _queue = new DataQueue<object>( capacity: 32, isCapacityFixed: false, useBirthMarksChecker: false );
            // queueReader is how the base class dequeues and sends items, so this assignment must
            // follow the creation of _queue.
            queueReader = _queue;
            
            _appTerminator = appTerminator;
			_authorizator = authorizator;
			_watchdogService = watchdogService;
		}

		/// <summary>
		/// Handles one packet. A failed write restarts the watchdog and sends nothing. A non-last
		/// packet is acknowledged and leaves the watchdog stopped until a later packet finishes.
		/// Only the last packet goes on to extraction, checks and launch.
		/// </summary>
		protected override void _Initialize( InstallUpdateRequest request )
		{
			StopWatchdog();
			try
			{
				_updaterArchive = UpdaterArchive;
				_updaterApp = UpdaterApp;
				if (!WriteUpdateFile(request))
				{
					StartWatchdogTask();
					return;
				}
				if ( !request.IsLastPacket )
				{
					// Acknowledges the packet so the client can send the next one. The watchdog is
					// not restarted here.
					_queue.Enqueue(new ServerTransferComplete());
					return;
				}

			    _logger.LogInfo($"Сохранили архив с обновлением на диск: {_updaterArchive}");

				// An unreadable archive throws here, and the catch below logs it and restarts the
				// watchdog.
				ExtractZip();
				if ( !CheckExistance() )
				{
					StartWatchdogTask();
					return;
				}

				LaunchUpdate();
				// A failed process start only logs inside TryToStartProcess, so this check is what
				// restarts the watchdog in that case.
				if ( !_isSuccess )
				{
					StartWatchdogTask();
				}
			}
			catch (Exception ex)
			{
				// Any exception from writing, extracting or launching ends up here, so the
				// watchdog is always restarted when the update fails.
				Logger.LogException( ex );
                _logger.LogException(ex, "Ошибка при обновлении.");
				StartWatchdogTask();
            }
        }

		private void StopWatchdog()
		{
			try
			{
				// 30 000 ms. Wait returns after this limit whether or not monitoring has stopped,
				// and its result is ignored, so the update goes ahead either way.
				int timeout = 30 * 1000;
				//Если поток зависнет, на нем провиснем и мы. Не хорошо.
				_watchdogService.StopMonitoring().Wait( timeout );
			}
			catch ( Exception e )
			{
                Logger.CreateLogger("Watchdog")
                             .LogException(e, $"Error occurred while stop watchdog before update server in {ToString()}");
			}
		}

		/// <summary>
		/// Runs without being awaited. Exceptions are only logged, so the caller never learns
		/// whether monitoring resumed.
		/// </summary>
		private void StartWatchdogTask()
		{
			//Watchdog завиcнет в случае, если у нас что-то пойдет не так, поэтому запускаем их рующий поток.
			System.Threading.Tasks.Task.Run( async () => 
			{
				try
				{
					await _watchdogService.StartMonitoring();
				}
				catch ( Exception e )
				{
                    Logger.CreateLogger("Watchdog")
                                 .LogException(e, $"Error occurred while start watchdog after update server in {ToString()}");
				}
			} );
		}

		/// <summary>
		/// Nothing to prepare, because all the work and the queue item come from _Initialize.
		/// </summary>
		protected override void _PrepareDataForSending( InstallUpdateRequest request )
		{
			return;
		}

        /// <summary>
        /// Runs after extraction and needs both the updater executable and the "New" folder in
        /// _updaterPath. If either is missing, the update stops after logging.
        /// </summary>
        private bool CheckExistance()
        {
            if ( !File.Exists(_updaterApp) )
            {
                _logger.LogInfo($"В архиве не содержится программа обновления ({_updaterApp}), обновление будет прервано");
                return false;
            }
            if ( !Directory.Exists(Path.Combine(_updaterPath, UpdaterNewVersionFolderName)) )
            {
                _logger.LogInfo($"В архиве не содержится папка с новой версией ({Path.Combine(_updaterPath, UpdaterNewVersionFolderName)}), обновление будет прервано");
                return false;
            }
            return true;
        }

		private void ExtractZip()
		{
            // DotNetZip reads the entry names as UTF-8. OverwriteSilently replaces files already
            // in the folder without raising an error.
            using (var zip = new Ionic.Zip.ZipFile( _updaterArchive, Encoding.UTF8 ))
            {
                zip.ExtractAll(_updaterPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
            }
		    _logger.LogInfo("Извлекли содержимое архива");
		}

        
        string UpdaterApp
		{
			get
			{
                // The executable is named after UpdaterConstants.UpdaterServerName with ".exe",
                // directly inside _updaterPath.
                return Path.Combine(_updaterPath, $"{UpdaterConstants.UpdaterServerName}.exe");
			}
		}
		private void LaunchUpdate()
		{
			string file = UpdaterApp;
			string args = ArgString;

			// Because file is an absolute path, Path.Combine returns it unchanged, and the
			// FileName set in the initializer is the same path.
			var procInfo = new ProcessStartInfo( Path.Combine( ServerEnvironment.GetServerFolder(), file ) )
			{
				Arguments = args,
				FileName = file,
				UseShellExecute = false,
				RedirectStandardOutput = true,//Because UseShell = true
				RedirectStandardInput = true,//Because UseShell = true
				RedirectStandardError = true,//Because UseShell = true
				CreateNoWindow = true
			};

			// Only a started process marks success. The queued item then keeps _WorkDone false
			// until the client is notified, and only after that does _Release run its shutdown
			// branch.
			if ( TryToStartProcess( procInfo ) )
			{
                _logger.LogInfo("Программа обновления запущена успешно.");
				_isSuccess = true;
				_queue.Enqueue( new ServerTransferComplete() );
			}
		}

		private bool TryToStartProcess(ProcessStartInfo procInfo)
		{
			try
			{
				_managedProcessService.StartProcess( procInfo );
				return true;
			}
			catch ( Exception e )
			{
                _logger.LogException(e, "Ошибка при запуске программы обновления.");
				return false;
			}
		}

        //При изменении формата передаваемых аргументов в их начале ставить префикс, который позволит корректно определить по аргументам, что это были аргументы для бинарника обновления, а не Configurator'а
        //Агументы должны быть разделены пробелом
		string ArgString
		{
			// The arguments form one space-separated string with quoted paths. The -pargs pair is
			// left out when the platform storage folder is null or empty, which leaves an extra
			// space in the string. The -pname path is the server process name joined with the
			// server folder.
			get
			{
				return $"-nvrmode -sourcefolder \"{Path.Combine(_updaterPath, UpdaterNewVersionFolderName)}\" -backupfolder \"{Path.Combine(_updaterPath, UpdaterBackupVersionFolderName)}\" -destinationfolder \"{ServerEnvironment.GetServerFolder()}\" -pname \"{Path.Combine(ServerEnvironment.GetServerFolder(), UpdaterConstants.ServerProcessName)}\" {(string.IsNullOrEmpty(_platformEnvironmentService.GetAllUserAndroidDataStorageFolder()) ? string.Empty : $"-pargs \"{_platformEnvironmentService.GetAllUserAndroidDataStorageFolder()}\"")} -pwait \"{ServerEnvironment.GetServerProcessName()}\"";
			}
		}

		/// <summary>
		/// Returns false to stop the update. Later packets must arrive in order: if the first
		/// packet holds 1000 bytes, the next must carry BytesOffset 1000, and any other offset
		/// aborts.
		/// </summary>
		private bool WriteUpdateFile(InstallUpdateRequest request)
		{
			if ( request.IsFirstPacket )
			{
                _logger.LogInfo("Поступил запрос на обновление версиии ZenraRio");

				if ( Directory.Exists( _updaterPath ) )
				{
                    _logger.LogInfo($"Обнаружена существующая папка {_updaterPath}, пытаемся удалить");
					// Recursive delete, followed by a second Exists check so that a folder that is
					// still present aborts the update.
					Directory.Delete( _updaterPath, true );
				}
				if ( Directory.Exists( _updaterPath ) )
				{
                    _logger.LogInfo($"Не удалось удалить папку {_updaterPath}, обновление будет прервано");
					return false;
				}
                Directory.CreateDirectory(_updaterPath);

			    // A failed backup copy is only logged, and the update continues without a complete
			    // backup.
			    if (!UpdaterCommon.FileUtils.CopyFolder( ServerEnvironment.GetServerFolder(), Path.Combine(_updaterPath, UpdaterBackupVersionFolderName)))
			    {
                    _logger.LogInfo($"Ошибка при содании папки с бэкапом ({Path.Combine( _updaterPath, UpdaterBackupVersionFolderName )}), все равно продолжаем обновление");
			    }

                _logger.LogInfo("Записываем файл с обновлением на диск.");
                // File.Create truncates any existing archive, so the first packet always starts
                // the file from zero bytes.
                using (var fstr = File.Create(_updaterArchive))
                {
                    fstr.Write(request.Bytes, 0, request.Bytes.Length);
                }

            }
            else
            {
                if (File.Exists(_updaterArchive))
                {
                    using (var fstr = File.Open(_updaterArchive, FileMode.Open, FileAccess.ReadWrite))
                    {
                        // The file length must equal the packet offset, so a duplicated, skipped
                        // or reordered packet fails here instead of corrupting the archive.
                        if (fstr.Length != request.BytesOffset)
                        {
                            _logger.LogInfo($"Не удалось дазаписать файл с обновлением на диск. У текущего файла неверный размер (Ожидалось={request.BytesOffset} Байт, Текущий={fstr.Length} Байт).");
                            return false;
                        }
                        fstr.Position = request.BytesOffset;
                        fstr.Write(request.Bytes, 0, request.Bytes.Length);
                    }
                }
                else
                {
                    _logger.LogInfo("Не удалось дазаписать файл с обновлением на диск. Файл не существует.");
                    return false;
                }
            }

            return true;
		}

		protected override bool _WorkDone
		{
			// True once the queue is empty, which also holds when nothing was ever enqueued.
			get { return _queue.Count <= 0; }
		}

		/// <summary>
		/// The queue is set to null first whatever the outcome, and only a successful launch
		/// continues to the shutdown steps.
		/// </summary>
		protected override void _Release()
		{
			_queue = null;

			if (!_isSuccess)
			{
				return;
			}

			Thread.Sleep( 500 );
			foreach ( var process in ProcessesToKill )
			{
				try
				{
					// A null result is handled below. The current process id is read again for
					// every name so that this server is never killed.
					var procArray = _managedProcessService.GetProcessesByName( new ProcessQuery( process ) );
					int thisId;
					using ( var cur = System.Diagnostics.Process.GetCurrentProcess() )
					{
						thisId = cur.Id;
					}
					if ( procArray != null )
					{
						foreach ( var p in procArray )
						{
							if ( p.Id != thisId )
							{
								try
								{
									p.Kill();
									// Waits up to 60 s for each killed process to exit. A failure
									// to kill one process is logged and does not stop the loop.
									p.WaitForExit( 60000 );
								}
								catch ( Exception ex )
								{
									Logger.LogException( ex );
								}
							}
						}

						//дополнительное высвобождение ресурсов
						foreach ( var p in procArray )
						{
							p.Dispose();
						}
					}
				}
				catch ( Exception e )
				{
					Logger.LogException( e, "nvr86523426" );
				}
			}

			//Запускаем срабатывание Watchdog с отменой сигнализации о его выполнении.
			//Завершение работы сервера происходит в отдельном потоке, чтобы не было проблем с корректным закрытием TCP сессии согласно конечного автомата
			System.Threading.Tasks.Task.Run( () => _appTerminator.Terminate( PlatformDependent.TerminationOptions.Exit ) );
		}

		protected override Exception _ValidateRequestSafe( InstallUpdateRequest request )
		{
			// The server edition must support updates before any credentials are checked.
			if ( !Config.LtvGorizontEditionCapabilities.IsSupportUpdate( Config.LtvGorizontEditionCapabilities.GetCurrentServerEdition() ) )
			{
				return new Exception("Обновление версии не поддерживается.");
			}

			// A null return means the request is accepted. Superuser or configure rights are
			// enough.
			if ( _authorizator.AuthenticateSuperUser( request.AuthInfo ) || _authorizator.CanConfigure( request.AuthInfo ) )
				return null;

			// Failed credentials go through the anti-flood check before access is denied.
			CheckAntiFloodWhenIncorrectLoginOrPassword();
			return new ServerAccessDeniedException( GetType().Name );
		}

        /// <summary>
        /// The archive extension comes from the platform service, so the file name differs between
        /// platforms.
        /// </summary>
        private string UpdaterArchive => Path.Combine(_updaterPath, $"{UpdaterConstants.UpdaterServerName}.{_platformEnvironmentService.GetBinaryArchiveExtension()}");
    }
}
