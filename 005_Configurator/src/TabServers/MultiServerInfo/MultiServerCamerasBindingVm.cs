/*
 * Builds the camera-to-server binding table for the multi-server view and runs automatic camera
 * distribution between servers. FillTableCameras rebuilds three server lists (general, reserving,
 * replication) on the UI thread, then creates one CameraBindingItemVm per configured channel on a
 * worker thread and hands each row those same lists. RedistributeCameras does nothing but show a
 * message when any replication server exists; otherwise it asks the user, distributes cameras, may
 * distribute reserving servers behind a wait dialog, and refills the table. When distribution
 * fails an errors window opens, and its SuccesfullyCancel event restores the bindings and refills
 * the table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.Common;
using Configurator.TabCameras.TabConnection;
using GUISDK.GuiEngine;
using GUISDK.Helpers;

namespace Configurator.TabServers.MultiServerInfo
{
	internal class MultiServerCamerasBindingVm : BaseViewModel
	{
		#region Private Fields

		private readonly CommonConfig _commonConfig;
		private readonly IWindowPresenter _windowPresenter;
		private readonly IUserInteractiveService _userInteractiveService;
		private readonly AutoCamerasDistributionLogic _autoCamerasDistributionLogic;
		private readonly AutoCamerasDistributionErrorsVm _autoCamerasDistributionErrorsVm;
		private readonly IWaitDialog _waitDialog;

		/// <summary>
		/// These three lists are passed to every row and are cleared and refilled in place, never
		/// replaced, so rows and UpdateServerNames keep working on the same collection objects.
		/// </summary>
		private readonly ObservableCollection<SecServerComboboxItem> _generalServersList;
		private readonly ObservableCollection<SecServerComboboxItem> _reservingServersList;
		private readonly ObservableCollection<SecServerComboboxItem> _replicationServersList;

		#endregion //Private Fields

		#region Constructors

		public MultiServerCamerasBindingVm(
			IChannelServerProvider channelServerProvider,
			CommonConfig commonConfig,
			IWindowPresenter windowPresenter,
			IUserInteractiveService userInteractiveService,
			IWaitDialog waitDialog)
		{
			ChannelServerProvider = channelServerProvider;

			_commonConfig = commonConfig;
			_windowPresenter = windowPresenter;
			_userInteractiveService = userInteractiveService;
			_waitDialog = waitDialog;

			RedistributeCamerasCommand = new RelayCommand(RedistributeCameras);

			// The distribution logic works on the same CommonConfig and channel server provider as
			// the table, so a refill after it runs rebuilds the rows from that same config.
			_autoCamerasDistributionLogic = new AutoCamerasDistributionLogic(_commonConfig, channelServerProvider);
			_autoCamerasDistributionErrorsVm = new AutoCamerasDistributionErrorsVm();

			_autoCamerasDistributionErrorsVm.SuccesfullyCancel += OnAutoCamerasDistributionErrorsVmCancel;

			_generalServersList = new ObservableCollection<SecServerComboboxItem>();
			_reservingServersList = new ObservableCollection<SecServerComboboxItem>();
			_replicationServersList = new ObservableCollection<SecServerComboboxItem>();

			CameraBindingItems = new ObservableCollection<CameraBindingItemVm>();
		}

		#endregion //Constructors

		#region Public Properties

		public ObservableCollection<CameraBindingItemVm> CameraBindingItems
		{
			get { return NotifyPropertyGet(() => CameraBindingItems); }
			set { NotifyPropertySet(() => CameraBindingItems, value); }
		}

		public CameraBindingItemVm SelectedCameraBindingItem
		{
			get { return NotifyPropertyGet(() => SelectedCameraBindingItem); }
			set { NotifyPropertySet(() => SelectedCameraBindingItem, value); }
		}

		public bool IsLoaded
		{
			get { return NotifyPropertyGet(() => IsLoaded); }
			set { NotifyPropertySet(() => IsLoaded, value); }
		}

		public ICommand RedistributeCamerasCommand
		{
			get { return NotifyPropertyGet(() => RedistributeCamerasCommand); }
			private set { NotifyPropertySet(() => RedistributeCamerasCommand, value); }
		}

		public IChannelServerProvider ChannelServerProvider { get; }

		#endregion //Public Properties

		#region Public

		/// <summary>
		/// Clears the table, raises IsLoaded, fills the server lists synchronously, then awaits row
		/// creation off the UI thread and swaps the rows in through the dispatcher. Because it is
		/// async void, callers return before the rows exist.
		/// </summary>
		public async void FillTableCameras()
		{
			CameraBindingItems.Clear();

			IsLoaded = true;

			// The server lists must be filled before rows are built, because each row receives
			// these lists.
			FillServersLists();
			List<CameraBindingItemVm> items = await GetCameraBindingItems();

			Invoking.BeginInvokeIfRequired(
				() =>
				{
					// The table is cleared again right before adding, so refills that overlap
					// while awaiting do not leave one refill's rows on top of another's.
					CameraBindingItems.Clear();
					foreach (CameraBindingItemVm item in items)
						CameraBindingItems.Add(item);
				});

			IsLoaded = false;
		}

		/// <summary>
		/// Matches entries by server id in all three lists and copies the new name; an entry with
		/// no matching server keeps its old name, and no entries are added or removed.
		/// </summary>
		public void UpdateServerNames(List<SecServer> servers)
		{
			UpdateServerComboboxItems(_generalServersList, servers);
			UpdateServerComboboxItems(_replicationServersList, servers);
			UpdateServerComboboxItems(_reservingServersList, servers);
		}

		#endregion //Public

		#region Private

		/// <summary>
		/// Runs on a thread-pool thread. For each channel it reads the selection flags for the
		/// main, replication and reserving server from the provider and the bound servers from the
		/// config, then builds a row. An exception ends the loop and is logged, so the caller gets
		/// the rows built so far, possibly none.
		/// </summary>
		private async Task<List<CameraBindingItemVm>> GetCameraBindingItems()
		{
			List<CameraBindingItemVm> items = await Task.Run(() =>
			{
				List<CameraBindingItemVm> cameraBindingItems = new List<CameraBindingItemVm>();
				try
				{
					foreach (SecChannel channel in _commonConfig.ChannelsConfig.SecChannels)
					{
						bool isSelectedServer;
						ChannelServerProvider.GetServerByChannelId(channel.Id, out isSelectedServer);
						bool isSelectedReservedServer;
						bool isSelectedReplicationServer;
						ChannelServerProvider.GetReplicationServer(channel.Id, out isSelectedReplicationServer);
						ChannelServerProvider.GetReservingServer(channel.Id, out isSelectedReservedServer);

						SecServer channelServer = _commonConfig.GetServerByChannel(channel.Id);
						SecServer channelReservedServer = _commonConfig.GetReservingServerByChannel(channel.Id);
						SecServer channelReplicationServer = _commonConfig.GetReplicationServerByChannel(channel.Id);

						CameraBindingItemVm i = new CameraBindingItemVm(
							_commonConfig, channel, channelServer, channelReservedServer, channelReplicationServer, _generalServersList,
							_reservingServersList, _replicationServersList, isSelectedServer, isSelectedReservedServer,
							isSelectedReplicationServer);
						cameraBindingItems.Add(i);
					}
				}
				catch (Exception ex)
				{
					ex.LogError("error while fill cameras table (multi server)");
				}

				return cameraBindingItems;
			});

			return items;
		}

		/// <summary>
		/// Replication servers go only to the replication list; every other server gets one item in
		/// the general list and a separate item in the reserving list, so those two lists never
		/// share an item object. For example servers A, B (replication) and C give general [A, C],
		/// reserving [A, C] and replication [B].
		/// </summary>
		private void FillServersLists()
		{
			IEnumerable<SecServer> servers = _commonConfig.Servers;
			Invoking.InvokeIfRequired(
				() =>
				{
					_generalServersList.Clear();
					_reservingServersList.Clear();
					_replicationServersList.Clear();

					foreach (SecServer cServer in servers)
					{
						SecServerComboboxItem item = new SecServerComboboxItem
						{
							Name = cServer.Name,
							ServerId = cServer.Id
						};

						if (cServer.IsReplicationServer)
						{
							_replicationServersList.Add(item);
						}
						else
						{
							_generalServersList.Add(item);

							SecServerComboboxItem itemForReserved = new SecServerComboboxItem
																		{
																			Name = cServer.Name,
																			ServerId = cServer.Id
																		};
							_reservingServersList.Add(itemForReserved);
						}
					}
				});
		}

		private void UpdateServerComboboxItems(ObservableCollection<SecServerComboboxItem> items, List<SecServer> servers)
		{
			foreach (SecServerComboboxItem item in items)
			{
				Guid serverId = item.ServerId;

				SecServer secServer = servers.FirstOrDefault(server => server.Id == serverId);

				if (secServer != null)
				{
					item.Name = secServer.Name;
				}
			}
		}

		#endregion //Private

		#region Commands
		private async void RedistributeCameras(object o)
		{
			// Automatic distribution is refused outright when at least one replication server is
			// configured; the user sees only an info message.
			bool anyReplicationServer = _commonConfig.Servers
								.ToList()
								.Any(server => server.IsReplicationServer);
			if (anyReplicationServer)
			{
				string message = Localization.Strings.Configurator.ServersConfigEditor.AutoChannelsDistributionImp;
				_userInteractiveService.ShowInfo(message);
				return;
			}

			// Distribution starts only after the user confirms.
			if (_userInteractiveService.CanDistributeCamerasBetweenServersAutomatically())
				await DistributeCamerasBetweenServersAsync();
		}

		private async Task DistributeCamerasBetweenServersAsync()
		{
			List<string> errors;
			// On failure the errors window opens and the table is not refilled here; bindings are
			// restored and the table refilled only through
			// OnAutoCamerasDistributionErrorsVmCancel.
			if (!_autoCamerasDistributionLogic.TryAutoDistributeCamerasBetweenServers(out errors))
			{
				_autoCamerasDistributionErrorsVm.Errors = errors;
				WindowPresenterOptions options = new WindowPresenterOptions(false, WindowBottomButtons.Close, false);
				_windowPresenter.ShowOkCancel(_autoCamerasDistributionErrorsVm, options);
			}
			else
			{
				// Distribution between reserving servers is a separate, optional step offered only
				// after the main distribution succeeded; the table is refilled whether or not the
				// user accepts it.
				if (_userInteractiveService.CanDistributeCamerasBetweenReservedServersAutomatically())
					await DistributeCamerasBetweenReservedServersAsync();
				FillTableCameras();
			}
		}

		private async Task DistributeCamerasBetweenReservedServersAsync()
		{
			// The wait dialog is closed in finally so it goes away even if distribution throws;
			// the exception is logged and not rethrown, so the caller still refills the table.
			_waitDialog.ShowAndRun(1, Localization.Strings.Configurator.Autodistribution.AutoDistributionWaitDialogMessage, true, "");

			try
			{
				await _autoCamerasDistributionLogic.DistributeCamerasBetweenReservedServersAsync();
			}
			catch (Exception ex)
			{
				ex.LogError("Can't distribute cameras between reserved servers");
			}
			finally
			{
				_waitDialog.Close();
			}
		}

		/// <summary>
		/// Handles the errors window's SuccesfullyCancel event: calls RestoreCamerasBindings on the
		/// distribution logic, then rebuilds the table from the config.
		/// </summary>
		private void OnAutoCamerasDistributionErrorsVmCancel()
		{
			_autoCamerasDistributionLogic.RestoreCamerasBindings();
			FillTableCameras();
		}
		#endregion
	}

}
