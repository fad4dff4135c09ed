/*
 * View model for one row of the server list, built from a SecServer, or from null for the header
 * row. It shows the server's name and address, tracks its on/off, storage and diagnostics status,
 * and owns four context menu items. The status setters switch those items on and off.
 * SetServerState is the entry point for status updates. Rename only sets IsInEditMode. The other
 * three menu actions are wrapped with this row and raised through ContextMenuActionExecuted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor.Config;
using GUISDK;
using GUISDK.Helpers;
using Localization.Strings.Configurator;
using Localization.Strings.GUI.Tracker;

namespace Configurator.TabServers.ListServers
{
	using ConfigStorage = Localization.Strings.Configurator.ConfigStorage;
	class ServerItemVm : BaseViewModel
	{
		readonly ContextMenuItem _deleteServerItem;
		readonly ContextMenuItem _makeServerMainItem;
		readonly ContextMenuItem _goToArchiveItem;
		bool _firstUpdateWasDone;

		public ServerItemVm(SecServer secServer)
		{
			SecServer = secServer;
			if (secServer != null)
			{
				Address = $"{secServer.Ip} : {secServer.Port}";
				Name = secServer.Name;
			}

			// These setters run before the menu items exist. The ServerOnOffStatus setter skips
			// its null item, and the storage setter only touches its item for Available, so
			// Disconnect never reaches the uncreated item.
			ServerOnOffStatus = ServerOnOffStatus.Disconnect;
			ServerStorageStatus = ServerStorageStatus.Disconnect;

			ContextMenuItems = new ObservableCollection<ContextMenuItem>();
			_deleteServerItem = ContextMenuItem.CreateContextMenuItem(ConfigStorage.ButtonUnbindServer, ContextMenuAction.UnbindServer);
			_deleteServerItem.IsEnabled = false;
			_deleteServerItem.ActionExecuted += OnActionExecuted;
			ContextMenuItems.Add(_deleteServerItem);
			_makeServerMainItem = ContextMenuItem.CreateContextMenuItem(ConfigStorage.MainCurrentMainButton, ContextMenuAction.SetMainServer);
			_makeServerMainItem.IsEnabled = false;
			_makeServerMainItem.ActionExecuted += OnActionExecuted;
			ContextMenuItems.Add(_makeServerMainItem);
			var renameItem = ContextMenuItem.CreateContextMenuItem(BindingUtils.Rename, ContextMenuAction.Rename);
			renameItem.ActionExecuted += RenameExecute;
			ContextMenuItems.Add(renameItem);
			_goToArchiveItem = ContextMenuItem.CreateContextMenuItem(ConfigStorage.ConfigureSelectedServer, ContextMenuAction.GoToArchive);
			// The status setter above could not update this item, because the item was still null
			// when it ran. So the value is worked out here, and with the Disconnect status it
			// comes out false.
			_goToArchiveItem.IsEnabled = ServerOnOffStatus == ServerOnOffStatus.On || ServerOnOffStatus == ServerOnOffStatus.ArchiveFilesCorrupted;
			_goToArchiveItem.ActionExecuted += OnActionExecuted;
			ContextMenuItems.Add(_goToArchiveItem);
		}

		/// <summary>
		/// Header row: there is no SecServer, so Address and Name stay unset and the menu items are
		/// still built.
		/// </summary>
		public ServerItemVm() : this(null)
		{
			IsHeader = true;
		}

		public ObservableCollection<ContextMenuItem> ContextMenuItems { get; }

		public string Name
		{
			get => NotifyPropertyGet(() => Name);
			set
			{
				// An unchanged name returns early, so SecServer is not rewritten and NameChanged
				// is not raised for a no-op.
				if (Name == value)
					return;

				NotifyPropertySet(() => Name, value);
				if (SecServer != null)
					SecServer.Name = value;

				NameChanged?.Invoke(value);
			}
		}

		public bool IsMainServer
		{
			get => NotifyPropertyGet(() => IsMainServer);
			set
			{
				NotifyPropertySet(() => IsMainServer, value);
				// Setting this to false does not re-enable unbinding; only IsInitialized turns
				// that item back on.
				if (value)
					_deleteServerItem.IsEnabled = false;
			}
		}

		public bool IsHeader
		{
			get => NotifyPropertyGet(() => IsHeader);
			set => NotifyPropertySet(() => IsHeader, value);
		}

		public bool IsInEditMode
		{
			get => NotifyPropertyGet(() => IsInEditMode);
			set => NotifyPropertySet(() => IsInEditMode, value);
		}

		public bool IsUpdating
		{
			get => NotifyPropertyGet(() => IsUpdating);
			set
			{
				// Once true has been set, later true values are ignored, while false is still
				// applied. The busy state therefore shows only for the first update.
				if (value && _firstUpdateWasDone)
					return;

				NotifyPropertySet(() => IsUpdating, value);
				if (value)
					_firstUpdateWasDone = true;
			}
		}

		public bool IsInitialized
		{
			get => NotifyPropertyGet(() => IsInitialized);
			set
			{
				NotifyPropertySet(() => IsInitialized, value);
				// Unbinding is allowed only for an initialized server that is not the main one;
				// every other case disables it.
				if (value && !IsMainServer)
					_deleteServerItem.IsEnabled = true;
				else
					_deleteServerItem.IsEnabled = false;
			}
		}

		public bool AnyIssues
		{
			get => NotifyPropertyGet(() => AnyIssues);
			private set => NotifyPropertySet(() => AnyIssues, value);
		}

		public string Address
		{
			get => NotifyPropertyGet(() => Address);
			private set => NotifyPropertySet(() => Address, value);
		}

		public SecServer SecServer { get; }

		public ServerOnOffStatus ServerOnOffStatus
		{
			get => NotifyPropertyGet(() => ServerOnOffStatus);
			private set
			{
				NotifyPropertySet(() => ServerOnOffStatus, value);
				if (_goToArchiveItem != null)
					_goToArchiveItem.IsEnabled = value == ServerOnOffStatus.On || value == ServerOnOffStatus.ArchiveFilesCorrupted;
			}
		}

		public ServerStorageStatus ServerStorageStatus
		{
			get => NotifyPropertyGet(() => ServerStorageStatus);
			private set
			{
				NotifyPropertySet(() => ServerStorageStatus, value);
				// Available only ever enables "make main"; no other status disables it again.
				if (value == ServerStorageStatus.Available)
					_makeServerMainItem.IsEnabled = true;
			}
		}

		public event Action<string> NameChanged;
		public event Action<ServerConfigureAction> ContextMenuActionExecuted;

		public void SetServerState(FullServerState fullServerState)
		{
			ServerOnOffStatus = fullServerState.ServerOnOffStatus;
			ServerStorageStatus = fullServerState.ServerStorageStatus;
			AnyIssues = GetIssuesStatus(fullServerState.Issues);
		}

		private bool GetIssuesStatus(List<Gardalor.SelfDiagnostics.SelfDiagnosticsIssue> issues)
		{
			// A null list and an empty list both give false; one issue with a status other than
			// Success gives true.
			if (issues == null)
				return false;

			if (!issues.Any(t => t.SelfDiagnosticsIssueStatus != Gardalor.SelfDiagnostics.SelfDiagnosticsIssueStatus.Success))
				return false;

			return true;
		}

		void RenameExecute(ContextMenuAction contextMenuAction)
		{
			IsInEditMode = true;
		}

		void OnActionExecuted(ContextMenuAction contextMenuAction)
		{
			// The row is passed along with the action so the listener knows which server it
			// applies to.
			var action = new ServerConfigureAction(contextMenuAction, this);
			ContextMenuActionExecuted?.Invoke(action);
		}
	}
}
