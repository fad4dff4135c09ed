/*
 * View model for the summary panel of one security object, meaning a folder of channels. It fills
 * a list of counters, one for each feature that at least one channel has enabled, and one for each
 * analytics plugin attached to at least one channel. It exposes commands to add a camera, start an
 * automatic search, or open the group editor. The first two only raise events for the owner to
 * handle. The group editor refreshes the counters and raises SettingsApplied with the object's id
 * once its settings are accepted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.Common;
using Configurator.MainMenu;
using Configurator.TabCameras;
using Configurator.TabCameras.TabAnalyze;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabCamerasForSecObject
{
	internal class ObjectInfoVm : BaseViewModel
	{
		private readonly IWindowPresenter _windowPresenter;
		private readonly ICamerasViewModelsFactory _camerasViewModelsFactory;

		/// <summary>
		/// Read by the edit command's can-execute predicate. It stays false until the constructor
		/// has finished filling the items, and again while the group editor is being shown.
		/// </summary>
		private bool _isEditingEnabled;

		/// <summary>
		/// Carries the id of the object whose channels were just changed through the group editor.
		/// </summary>
		public event Action<Guid> SettingsApplied;

		public event Action AddCameraRequested;

		public event Action AutoSearchRequested;

		public ObjectInfoVm(CommonConfig cmnConfig, SecObject secObj, DeviceInfoProvider channelDeviceInfoProvider, IAnalystMapProvider analystMapProvider, IAccessRightProvider accessProvider, IWindowPresenter windowPresenter, ICamerasViewModelsFactory camerasViewModelsFactory)
		{
			_windowPresenter = windowPresenter;
			_camerasViewModelsFactory = camerasViewModelsFactory;

			CmnConfig = cmnConfig;
			SecObj = secObj;
			ChannelDeviceInfoProvider = channelDeviceInfoProvider;
			AnalystMapProvider = analystMapProvider;
			AccessProvider = accessProvider;

			ObjectName = ChannelAndObjectNameFitter.TrimObjectNameForHeader(SecObj);
			// Computed once here, so it does not change when channels are later added or removed.
			IsFolderHasNoCameras = SecObj.ChannelsCount == 0;

			EditChannelsGroupCommand = new RelayCommand(EditChannelsGroup, (o) => _isEditingEnabled);
			AddChannelCommand = new RelayCommand(AddChannel);
			AutoSearchCamerasCommand = new RelayCommand(AutoSearchCameras);

			InfoItemsViewModels = new ObservableCollection<ObjectInfoItemViewModel>();
			FillItemsViewModels();
			_isEditingEnabled = true;
		}

		public string ObjectName
		{
			get => NotifyPropertyGet(() => ObjectName);
			set => NotifyPropertySet(() => ObjectName, value);
		}

		public ObservableCollection<ObjectInfoItemViewModel> InfoItemsViewModels { get; }
		public ICommand AddChannelCommand { get; }
		public ICommand EditChannelsGroupCommand { get; }
		public ICommand AutoSearchCamerasCommand { get; }
		public bool IsFolderHasNoCameras { get; }

		public CommonConfig CmnConfig { get; }
		public SecObject SecObj { get; }
		public DeviceInfoProvider ChannelDeviceInfoProvider { get; }
		public IAnalystMapProvider AnalystMapProvider { get; }
		public IAccessRightProvider AccessProvider { get; }

		/// <summary>
		/// Ignores null and descriptions of any other object, so a rename elsewhere cannot
		/// overwrite this header.
		/// </summary>
		public void SetObjectName(ISecObjectOrChanelDescription description)
		{
			if (description == null || description.Id != SecObj.Id)
			{
				return;
			}

			ObjectName = ChannelAndObjectNameFitter.TrimObjectNameForHeader(description);
		}

		public void NotifyAboutObjectChanged()
		{
			FillItemsViewModels();
		}

		private void FillItemsViewModels()
		{
			// Cleared first, so that repeated calls (after a change or after the group editor)
			// rebuild the list rather than append duplicates.
			InfoItemsViewModels.Clear();

			List<SecChannel> channels = SecObj.GetAllChannels();

			int totalCount = channels.Count;
			// Only nonzero counts become items. With five channels of which three are enabled and
			// none use the archive, the list shows Channels 5 and Enabled 3, and no archive row.
			AddInfoItemsViewModelIfNeed(totalCount, Strings.Configurator.ChannelsGroupEditor.ChannelsCounterName);

			int enabledCount = channels.Count(channel => channel.IsDisabled == false);
			AddInfoItemsViewModelIfNeed(enabledCount, Strings.Configurator.ChannelsGroupEditor.EnabledChannelsCounterName);

			int altWeaklyCount = channels.Count(channel => channel.UseAlternativeStream);
			AddInfoItemsViewModelIfNeed(altWeaklyCount, Strings.Configurator.ChannelSettingsEditor.AltStreamVideoLabel);

			int archiveEnabled = channels.Count(channel => channel.ArchiveEnabled);
			AddInfoItemsViewModelIfNeed(archiveEnabled, Strings.Configurator.PermissionsEditor.Archive);

			int deviceArchiveEnabled = channels.Count(channel => channel.IsUseDeviceArchive);
			AddInfoItemsViewModelIfNeed(deviceArchiveEnabled, Strings.Configurator.ChannelsGroupEditor.DeviceArchive);

			int mdEnabled = channels.Count(channel => channel.IsMotionDetectorEnabled);
			AddInfoItemsViewModelIfNeed(mdEnabled, Strings.Configurator.ChannelsGroupEditor.MotionDetector);

			int deviceMdEnabled = channels.Count(channel => channel.IsCamMDEnabled);
			AddInfoItemsViewModelIfNeed(deviceMdEnabled, Strings.Configurator.ChannelsGroupEditor.DeviceMotionDetector);

			int useIndexator = channels.Count(channel => channel.IsIndexatorEnabled);
			AddInfoItemsViewModelIfNeed(useIndexator, Strings.Configurator.ChannelSettingsEditor.MotionObjectsIndexator);

			int useISearch = channels.Count(channel => channel.IsInteractiveSearchEnabled);
			AddInfoItemsViewModelIfNeed(useISearch, Strings.Configurator.ChannelTab.InteractiveSearch);

			int useFaceDetector = channels.Count(channel => channel.IsFaceDetectorEnabled);
			AddInfoItemsViewModelIfNeed(useFaceDetector, Strings.Configurator.ChannelTab.FaceDetector);

			int useSoundDetector = channels.Count(channel => channel.SoundDetectorEnable);
			AddInfoItemsViewModelIfNeed(useSoundDetector, Strings.Configurator.ChannelTab.SoundDetector);

			// A plugin is counted on a channel when the plugin type's GUID is in that channel's
			// attached analysts. Plugins that no channel uses are left out, just as zero counters
			// are.
			IEnumerable<PluginDefinition> defns = AnalystMapProvider.GetAllPluginDefinitions();
			foreach (PluginDefinition pluginDefinition in defns)
			{
				var itemViewModel = new ObjectInfoItemViewModel { Name = pluginDefinition.PluginName };
				Guid pluginId = pluginDefinition.PluginType.GUID;
				int pluginCounter = channels.Count(channel => channel.AttachedAnalysts.Contains(pluginId));
				itemViewModel.Count = pluginCounter;
				if (pluginCounter > 0)
				{
					InfoItemsViewModels.Add(itemViewModel);
				}
			}
		}

		private void AddInfoItemsViewModelIfNeed(int count, string name)
		{
			if (count == 0)
			{
				return;
			}

			var itemViewModel = new ObjectInfoItemViewModel { Name = name, Count = count };
			InfoItemsViewModels.Add(itemViewModel);
		}

		private void AddChannel(object o)
		{
			AddCameraRequested?.Invoke();
		}

		private void AutoSearchCameras(object o)
		{
			AutoSearchRequested?.Invoke();
		}

		/// <summary>
		/// The editor's settings view model is created on a thread-pool task that is not awaited,
		/// so it may still be building when the window opens. The OK handler is subscribed before
		/// the window is shown, so an accepted edit refreshes the counters.
		/// </summary>
		private void EditChannelsGroup(object obj)
		{
			_isEditingEnabled = false;
			var channelEditorVm = _camerasViewModelsFactory.CreateChannelsGroupEditorVm(SecObj, AccessProvider, ChannelDeviceInfoProvider, Strings.Configurator.ChannelsGroupEditor.WindowTitle);
			Task.Run(() => channelEditorVm.CreateChannelSettingsEditorVm());
			channelEditorVm.SuccesfullyOk += OnGroupSettingsApplied;
			var windowOptions = new WindowPresenterOptions(false, WindowBottomButtons.OkCancelButtons, true);
			_windowPresenter.ShowOkCancel(channelEditorVm, windowOptions);
			// Turns editing back on once ShowOkCancel returns.
			_isEditingEnabled = true;
		}

		private void OnGroupSettingsApplied()
		{
			FillItemsViewModels();
			SettingsApplied?.Invoke(SecObj.Id);
		}
	}
}
