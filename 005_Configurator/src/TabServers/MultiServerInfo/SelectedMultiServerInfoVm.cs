/*
 * View model for the multi-server header page. The constructor keeps the shared config, starts the
 * server update model and builds its control on the UI thread, creates the archive marks editor
 * and the camera binding table, and starts filling that table. OnMultiServerSelected refreshes the
 * monitoring flag and refills the camera table only when the selected list item is the header. The
 * two Update methods pass new server lists on, one to rename entries in the binding table and one
 * to the update model.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Configurator.Common;
using Configurator.ServerUpdate;
using Configurator.TabServers.ArchiveMarks;
using Configurator.TabServers.ListServers;
using Configurator.TabServers.Monitoring;
using GUISDK.Helpers;

namespace Configurator.TabServers.MultiServerInfo
{
	internal class SelectedMultiServerInfoVm : BaseViewModel
	{
		private readonly ServersUpdateModel _serversUpdateModel;

		internal SelectedMultiServerInfoVm(
			CommonConfig commonConfig,
			IChannelServerProvider channelServerProvider,
			ConfiguratorServerInfo configuratorServerInfo,
			Guid storageId,
			bool isJuniorAdminEnabled,
			IServersViewModelsFactory serversViewModelsFactory)
		{
			CommonConfig = commonConfig;
			ChannelServerProvider = channelServerProvider;
			IsJuniorAdminEnabled = isJuniorAdminEnabled;
			MonitoringSettingsVm = serversViewModelsFactory.CreateMonitoringSettingsVm();

			// The update model is created and started before the control view model, because that
			// view model is built from it.
			_serversUpdateModel = ServersUpdateModel.CreateAndRun(CommonConfig.Servers, configuratorServerInfo.Credentials.GetAuthInfo());

			// The update control is a UI element, so it and its view model are created through the
			// dispatcher helper.
			Invoking.InvokeIfRequired(() =>
			{
				ServersUpdateControl control = new ServersUpdateControl();
				ServerUpdateControlViewModel = ServerUpdateControlViewModel.CreateAndRun(_serversUpdateModel, control, storageId);
			});

			ConfigArchiveMarksProvider configArchiveMarksProvider = new ConfigArchiveMarksProvider(commonConfig);
			ArchiveMarksEditorVm = new ArchiveMarksEditorVm(configArchiveMarksProvider);

			MultiServerCamerasBindingVm = serversViewModelsFactory.CreateMultiServerCamerasBindingVm();
			// FillTableCameras is async void, so the constructor returns while rows are still
			// being built.
			MultiServerCamerasBindingVm.FillTableCameras();
		}

		#region Public Properties
		public CommonConfig CommonConfig { get; }

		public IChannelServerProvider ChannelServerProvider { get; }

		public ArchiveMarksEditorVm ArchiveMarksEditorVm
		{
			get { return NotifyPropertyGet(() => ArchiveMarksEditorVm); }
			set { NotifyPropertySet(() => ArchiveMarksEditorVm, value); }
		}

		public MultiServerCamerasBindingVm MultiServerCamerasBindingVm
		{
			get { return NotifyPropertyGet(() => MultiServerCamerasBindingVm); }
			set { NotifyPropertySet(() => MultiServerCamerasBindingVm, value); }
		}

		public MonitoringSettingsVm MonitoringSettingsVm
		{
			get { return NotifyPropertyGet(() => MonitoringSettingsVm); }
			private set { NotifyPropertySet(() => MonitoringSettingsVm, value); }
		}

		public bool IsJuniorAdminEnabled
		{
			get { return NotifyPropertyGet(() => IsJuniorAdminEnabled); }
			private set { NotifyPropertySet(() => IsJuniorAdminEnabled, value); }
		}

		public ServerUpdateControlViewModel ServerUpdateControlViewModel
		{
			get { return NotifyPropertyGet(() => ServerUpdateControlViewModel); }
			private set { NotifyPropertySet(() => ServerUpdateControlViewModel, value); }
		}

		/// <summary>
		/// Every read of this property also resyncs MonitoringSettingsVm.MonitoringIsActive from
		/// the config, as a side effect.
		/// </summary>
		public bool IsHeaderSelected
		{
			get
			{
				FillMonitoringInfoAndCheckIsActiveState();
				return NotifyPropertyGet(() => IsHeaderSelected);
			}
			private set { NotifyPropertySet(() => IsHeaderSelected, value); }
		}
		#endregion //Public Properties

		#region Public
		public void OnMultiServerSelected(ServerItemVm serverItemVm)
		{
			MonitoringSettingsVm.MonitoringIsActive = CommonConfig.MonitoringInfo.MonitoringIsEnabled;
			// The header flag is set before the check below, which decides whether the camera
			// table is refilled.
			IsHeaderSelected = serverItemVm.IsHeader;
			FillMonitoringInfoAndCheckIsActiveState();

			if (IsHeaderSelected)
				MultiServerCamerasBindingVm.FillTableCameras();
		}

		public void UpdateMultiServerCamerasBindings(List<SecServer> servers)
		{
			MultiServerCamerasBindingVm.UpdateServerNames(servers);
		}

		public void UpdateServersInfo(List<SecServer> servers)
		{
			_serversUpdateModel.SetServers(servers);
		}
		#endregion //Public

		#region Private

		private void FillMonitoringInfoAndCheckIsActiveState()
		{
			MonitoringSettingsVm.MonitoringIsActive = CommonConfig.MonitoringInfo.MonitoringIsEnabled;
		}
		#endregion //Private
	}
}
