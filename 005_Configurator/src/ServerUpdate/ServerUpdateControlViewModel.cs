/*
 * Backs the server update screen. It keeps the latest overall update status, which a four-second
 * dispatcher timer polls from the model and the model's UpdateStatusChanged event also pushes. It
 * turns the screen's commands into calls on the servers update model. Each per-server command
 * takes a server Guid, finds that server's entry in the current status snapshot, asks the user for
 * confirmations through the response interface, calls the model, then refreshes the status at
 * once. Polling starts only through CreateAndRun, or through the constructor followed by
 * Initialize. Dispose stops the timer and drops StorageServerReverting handlers.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.GUI;
using Gardalor.Server;
using Gardalor.ServerUpdate;
using GUISDK.Helpers;

namespace Configurator.ServerUpdate
{
	class ServerUpdateControlViewModel : BaseViewModel, IDisposable
	{
		private readonly IMcLogger _logger;
		private readonly IServersUpdateModel _serverUpdateModel;
		private readonly IServerUpdateUserResponse _serverUpdateUserResponse;
		/// <summary>
		/// Id of the config storage server, given at construction. Reverting that server from
		/// another machine needs an extra confirmation and raises StorageServerReverting.
		/// </summary>
		private readonly Guid _storageId;
		/// <summary>
		/// The timer is created on the constructing thread, so its Dispatcher is also used to bring
		/// model events onto that thread.
		/// </summary>
		private readonly DispatcherTimer _updateStatusTimer;
		/// <summary>
		/// Raised only after UndoUpdate has succeeded for the storage server when it is not the
		/// current server. It carries the ServerInfo read before the revert.
		/// </summary>
		public event Action<ServerInfo> StorageServerReverting;

		#region NotifyProperties

		/// <summary>
		/// The last status snapshot. GetServerUpdateInfo, OnUpdatePacketCommand and OnClosing all
		/// read it, so the commands cannot see a server that is missing from it.
		/// </summary>
		public OverallUpdateStatus CurrentUpdateStatus
		{
			get { return NotifyPropertyGet(() => CurrentUpdateStatus); }
			private set { NotifyPropertySet(() => CurrentUpdateStatus, value); }
		}

		public bool SendClientUpdatePacket
		{
			get { return NotifyPropertyGet(() => SendClientUpdatePacket); }
			set { NotifyPropertySet(() => SendClientUpdatePacket, value); }
		}

		#endregion
		
		#region Commands

		public ICommand UpdatePacketCommand { get; private set; }

		public ICommand DownloadUpdateToServerCommand { get; private set; }

		public ICommand InstallUpdateToServerCommand { get; private set; }

		public ICommand BreakCommandToServerCommand { get; private set; }

		public ICommand RevertUpdateToServerCommand { get; private set; }

		#endregion

		public ServerUpdateControlViewModel(IServersUpdateModel serverUpdateModel, IServerUpdateUserResponse serverUpdateUserResponse, Guid storageId)
		{
			_logger = Logger.CreateLogger("ServerUpdate");
			if (serverUpdateModel == null)
			{
				throw new ArgumentNullException("serverUpdateModel");
			}
			if (serverUpdateUserResponse == null)
			{
				throw new ArgumentNullException("serverUpdateUserResponse");
			}

			SendClientUpdatePacket = true;
			_serverUpdateModel = serverUpdateModel;
			_serverUpdateUserResponse = serverUpdateUserResponse;
			_storageId = storageId;

			// Polls every four seconds. The timer is only created here; Initialize starts it.
			_updateStatusTimer = new DispatcherTimer(SDKCommon.DefaultPluginDispatcherPriority) { Interval = TimeSpan.FromSeconds(4) };
			_updateStatusTimer.Tick += UpdateStatusTimerOnTick;

			// The first snapshot is read synchronously so the bound status is set before the first
			// tick. An exception here leaves the constructor, unlike a failure in the tick
			// handler.
			CurrentUpdateStatus = _serverUpdateModel.GetUpdateStatus();

			UpdatePacketCommand = new RelayCommand(OnUpdatePacketCommand);

			DownloadUpdateToServerCommand = new RelayCommand(OnDownloadUpdateToServerCommand);

			InstallUpdateToServerCommand = new RelayCommand(OnInstallUpdateToServerCommand);

			BreakCommandToServerCommand = new RelayCommand(OnBreakCommandToServerCommand);

			RevertUpdateToServerCommand = new RelayCommand(OnRevertUpdateToServerCommand);

			// Subscribed after all fields and commands exist. The handler below marshals each
			// event onto the dispatcher thread.
			_serverUpdateModel.UpdateStatusChanged += _serverUpdateModel_UpdateStatusChanged;
		}

		/// <summary>
		/// Builds the view model and starts polling in one step.
		/// </summary>
		public static ServerUpdateControlViewModel CreateAndRun(IServersUpdateModel serverUpdateModel, IServerUpdateUserResponse serverUpdateUserResponse, Guid storageId)
		{
			var inst = new ServerUpdateControlViewModel(serverUpdateModel, serverUpdateUserResponse, storageId);
			inst.Initialize();
			return inst;
		}

		public void Dispose()
		{
			_updateStatusTimer.Stop();
			StorageServerReverting = null;
		}

		public void Initialize()
		{
			_updateStatusTimer.Start();
		}

		public string GetServerIpById(Guid serverId)
		{
			return _serverUpdateModel.GetServerIpById(serverId);
		}

		/// <summary>Whether the server is the system's config storage (the id this screen was opened with).</summary>
		public bool IsStorageServer(Guid serverId)
		{
			return serverId == _storageId;
		}

		/// <summary>
		/// Marshals the model's status into the bound property through the timer's dispatcher,
		/// which is the dispatcher of the thread that created this view model.
		/// </summary>
		private void _serverUpdateModel_UpdateStatusChanged(OverallUpdateStatus status)
		{
			// Invoke is synchronous, so the thread raising the model event waits until the
			// property has been set.
			_updateStatusTimer.Dispatcher.Invoke(
				() =>
				{
					CurrentUpdateStatus = status;
				});
		}

		/// <summary>
		/// A failed poll is only logged. The previous snapshot stays in place and the timer keeps
		/// ticking.
		/// </summary>
		private void UpdateStatusTimerOnTick(object sender, EventArgs eventArgs)
		{
			try
			{
				CurrentUpdateStatus = _serverUpdateModel.GetUpdateStatus();
			}
			catch (Exception exc)
			{
				_logger.LogException(exc, "Не удалось получить общее состояние обновления серверов OverallUpdateStatus.");
			}
		}

		/// <summary>
		/// The command parameter must be a boxed server Guid. The unboxing cast sits outside the
		/// try, so a wrong type is not logged here.
		/// </summary>
		private async void OnDownloadUpdateToServerCommand(object o)
		{
			var serverId = (Guid)o;
			try
			{
				await _serverUpdateModel.DownloadUpdateToServer(serverId);
			}
			catch (Exception exc)
			{
				// This nested try means a failure while cancelling or reporting is only logged.
				// That includes a server absent from the snapshot, where serverInfo is null.
				try
				{
					// Cancellation runs first. Then the failure is logged and shown to the user
					// with the server's name taken from the status snapshot.
					_serverUpdateModel.CancelDownloadToServer(serverId);
					_logger.LogException(exc, string.Format("Не удалось загрузить пакет обновления на конечный сервер: {0}.", serverId));
					var serverInfo = GetServerUpdateInfo(serverId);
					_serverUpdateUserResponse.DownloadUpdatePacketToServerErrorOccured(serverInfo.ServerName);
				}
				catch(Exception updatePackageSendError)
				{
					_logger.LogException(updatePackageSendError, "Error in catch of download to server async task command CAS.");
				}
			}
			// Refreshes the status at once instead of waiting up to four seconds for the next
			// tick. It runs after both success and failure.
			UpdateStatusTimerOnTick(this, EventArgs.Empty);
		}

		private async void OnInstallUpdateToServerCommand(object o)
		{
			var serverId = (Guid)o;
			// Declared outside the try so the log message can include the IP once it has been
			// resolved. It stays empty if the failure comes earlier.
			var serverIp = string.Empty;
			try
			{
				var serverInfo = GetServerUpdateInfo(serverId);
				serverIp = _serverUpdateModel.GetServerIpById(serverId);
				// The downgrade check comes first, then the current-server check. Each asks only
				// when its condition holds. Declining either one returns before InstallUpdate and
				// also skips the status refresh below.
				if (_serverUpdateModel.CheckIfDowngrade(serverId) &&
				    !_serverUpdateUserResponse.InstallUpdateIfLowVersionConfirmation(serverInfo.ServerName,
				                                                                     serverInfo.ServerVersion,
				                                                                     serverInfo.DownloadedUpdateVersion))
				{
					return;
				}
				if (_serverUpdateModel.IsCurrentServer(serverId) && !_serverUpdateUserResponse.UpdateCurrentServerConfirmation(serverInfo.ServerName))
				{
					return;
				}
				await _serverUpdateModel.InstallUpdate(serverId);
			}
			catch (Exception exc)
			{
				_logger.LogException(exc, string.Format("Не удалось установить обновление на конечный сервер {0} ({1}).", serverIp, serverId));
			}
			UpdateStatusTimerOnTick(this, EventArgs.Empty);
		}

		/// <summary>
		/// Unlike the other commands, this one is synchronous. Only a server in the Downloading
		/// state is acted on, through CancelDownloadToServer. An id missing from the snapshot
		/// raises McException, which the catch logs like any other failure.
		/// </summary>
		private void OnBreakCommandToServerCommand(object o)
		{
			var serverId = (Guid)o;
			try
			{
				var serverInfo = GetServerUpdateInfo(serverId);
				if (serverInfo == null)
				{
					throw new McException("Неизвесный идентификатор сервера.");
				}
				if (serverInfo.ServerUpdateState == ServerUpdateStates.Downloading)
				{
					_serverUpdateModel.CancelDownloadToServer(serverId);
				}
				if (serverInfo.ServerUpdateState == ServerUpdateStates.Installing)
				{
					throw new NotImplementedException();
				}
				if (serverInfo.ServerUpdateState == ServerUpdateStates.Reverting)
				{
					throw new NotImplementedException();
				}
			}
			catch (Exception exc)
			{
				_logger.LogException(exc, string.Format("Не удалось прервать команду обновления сервера: {0}.", serverId));
			}
			UpdateStatusTimerOnTick(this, EventArgs.Empty);
		}

		private async void OnRevertUpdateToServerCommand(object o)
		{
			var serverId = (Guid)o;
			var serverIp = string.Empty;
			// Compared against the storage id given at construction, before any model call.
			var isStorageServer = serverId == _storageId;
			try
			{
				var serverInfo = GetServerUpdateInfo(serverId);
				serverIp = _serverUpdateModel.GetServerIpById(serverId);
				// The general confirmation is always asked. After it comes the current-server
				// confirmation or, for the storage server on another machine, the storage
				// confirmation. For example, reverting the storage server from another machine
				// shows the first and the third.
				if (!_serverUpdateUserResponse.RevertConfirmation(serverInfo.ServerName, serverIp, serverInfo.RevertVersion))
				{
					return;
				}
				var isCurrentServer = _serverUpdateModel.IsCurrentServer(serverId);
				if (isCurrentServer && !_serverUpdateUserResponse.RevertCurrentServerConfirmation(serverInfo.ServerName))
				{
					return;
				}
				if (!isCurrentServer && isStorageServer && !_serverUpdateUserResponse.ReverStorageServerConfirmation())
				{
					return;
				}
				ServerInfo revertingStorageServerInfo = null;
				if (!isCurrentServer && isStorageServer)
				{
					// Read before UndoUpdate, so StorageServerReverting handlers receive the
					// server info as it was before the revert.
					revertingStorageServerInfo = await _serverUpdateModel.GetServerInfo(serverId);
				}
				await _serverUpdateModel.UndoUpdate(serverId);
				if (!isCurrentServer && isStorageServer && StorageServerReverting != null)
				{
					StorageServerReverting(revertingStorageServerInfo);
				}
			}
			catch (Exception exc)
			{
				_logger.LogException(exc, string.Format("Не удалось произвести откат сервера: {0} ({1}).", serverIp, serverId));
			}
			UpdateStatusTimerOnTick(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns null when the id is not in the current snapshot. Callers other than Break use
		/// the result inside their try blocks, so that case ends in their logged catch.
		/// </summary>
		private ServerUpdateInfo GetServerUpdateInfo(Guid serverId)
		{
			return CurrentUpdateStatus.ServersUpdateInfo.FirstOrDefault(info => info.ServerId == serverId);
		}

		/// <summary>
		/// One command switches between upload and cancel by the current upload state. InProgress
		/// cancels the upload. Canceling ignores the click. Any other state opens the file chooser
		/// and uploads.
		/// </summary>
		private async void OnUpdatePacketCommand(object obj)
		{
			switch (CurrentUpdateStatus.UpdateUploadState)
			{
				case UpdateUploadStates.InProgress: await BreakUploadProcess(); break;
				case UpdateUploadStates.Canceling: break;
				default: await UploadUpdatePacket(); break;
			}
		}

		private async System.Threading.Tasks.Task UploadUpdatePacket()
		{
			try
			{
				var updatePackage = _serverUpdateUserResponse.ChooseUpdatePacket();
				// An empty path means the user closed the file dialog without choosing, so nothing
				// is uploaded.
				if (string.IsNullOrEmpty(updatePackage))
				{
					return;
				}
				await _serverUpdateModel.UploadUpdate(updatePackage);
			}
			catch (UpdateUnpackException exc)
			{
				_logger.LogException(exc, "Не удалось произвести аплоад пакета обновления на сервер.");
				_serverUpdateUserResponse.LoadUpdatePacketErrorOccured(exc.UnpackUpdatingError);
			}
			catch (Exception exc)
			{
				_logger.LogException(exc, "Не удалось произвести аплоад пакета обновления на сервер.");
			}
		}

		private async System.Threading.Tasks.Task BreakUploadProcess()
		{
			try
			{
				await _serverUpdateModel.CancelUpload();
			}
			catch (Exception exc)
			{
				_logger.LogException(exc, "Не удалось остановить процесс аплоада пакета обновления.");
			}
		}

		/// <summary>
		/// The user is asked only while an upload is in progress. Any answer other than Yes sets
		/// e.Cancel, so the window stays open.
		/// </summary>
		public void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (CurrentUpdateStatus.UpdateUploadState == UpdateUploadStates.InProgress)
			{
				var goToCloseWindow = _serverUpdateUserResponse.ClosingConfirmation();				
				e.Cancel = ! goToCloseWindow;	
			}
		}
	}
}
