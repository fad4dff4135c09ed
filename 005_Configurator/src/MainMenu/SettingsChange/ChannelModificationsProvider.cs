/*
 * Compares the camera channels of an initial and a current configuration and reports each one as
 * added, removed or changed, in that order, under the Cameras category and DeviceSegments stage.
 * GetModifications copies both channel lists, clears the three result lists held in fields, then
 * fills them one after another. Channels are matched by Id through ChannelsConfig.GetChannel on
 * the other configuration. The instance keeps its state in fields, so each call overwrites what
 * the previous call left.
 */
namespace Configurator.MainMenu.SettingsChange
{
	using Gardalor.Config;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	internal class ChannelModificationsProvider : IModificationsProvider
	{
		private const ConfigStages CamerasStage = ConfigStages.DeviceSegments;

		private const SettingsCategory CamerasCategory = SettingsCategory.Cameras;

		private CommonConfig _initialConfig;

		private CommonConfig _currentConfig;

		private List<SecChannel> _initialCameras;

		private List<SecChannel> _currentCameras;

		private readonly List<SecChannel> _modifiedChannels = new List<SecChannel>();

		private readonly List<SecChannel> _addedChannels = new List<SecChannel>();

		private readonly List<SecChannel> _removedChannels = new List<SecChannel>();

		public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
		{
			_initialConfig = initialConfig;
			_currentConfig = currentConfig;
			_initialCameras = initialConfig.ChannelsConfig.SecChannels.ToList();
			_currentCameras = currentConfig.ChannelsConfig.SecChannels.ToList();
			// Clearing is needed because the same instance is reused across calls; without it,
			// entries from an earlier comparison would be reported again.
			_modifiedChannels.Clear();
			_addedChannels.Clear();
			_removedChannels.Clear();
			FillAddedCameras();
			// The queries built here are lazy and read the field lists only when AddRange
			// enumerates them below, so the lists must stay unchanged until then.
			IEnumerable<ModificationInfo> addedModifications = GetAddedModificationInfoList(_addedChannels);
			FillRemovedCameras();
			IEnumerable<ModificationInfo> removedModifications = GetRemovedModificationInfoList(_removedChannels);
			FillChangedCameras();
			IEnumerable<ModificationInfo> changedModifications = GetChangedModificationInfoList(_modifiedChannels);
			List<ModificationInfo> modifications = new List<ModificationInfo>();
			modifications.AddRange(addedModifications);
			modifications.AddRange(removedModifications);
			modifications.AddRange(changedModifications);
			return modifications;
		}

		private void FillChangedCameras()
		{
			_modifiedChannels.AddRange(from currentCamera in _currentCameras
									   where IsCameraModified(currentCamera)
									   select currentCamera);
		}

		/// <summary>
		/// A camera counts as changed only when it exists in both configurations by Id and both
		/// hash strings are non-empty and differ. A null camera, a newly added one or an empty hash
		/// on either side yields false, so none of these appears as Changed.
		/// </summary>
		private bool IsCameraModified(SecChannel currentCamera)
		{
			if (currentCamera == null)
			{
				return false;
			}
			if (IsCameraNotInInitialConfig(currentCamera))
			{
				return false;
			}
			SecChannel initialCamera = _initialConfig.ChannelsConfig.GetChannel(currentCamera.Id);
			if (initialCamera == null)
			{
				return false;
			}
			// UpdateHashString is called on the current camera only; the initial camera's stored
			// HashString is compared as it stands.
			currentCamera.UpdateHashString();
			string initialCameraHash = initialCamera.HashString;
			string currentCameraHash = currentCamera.HashString;
			if (initialCameraHash == "" || currentCameraHash == "")
			{
				return false;
			}
			return initialCameraHash != currentCameraHash;
		}

		private void FillRemovedCameras()
		{
			_removedChannels.AddRange(from initialCamera in _initialCameras
									  where IsCameraNotInCurrentConfig(initialCamera)
									  select initialCamera);
		}

		private static IEnumerable<ModificationInfo> GetAddedModificationInfoList(IEnumerable<SecChannel> addedCameras)
		{
			return from camera in addedCameras
				   select GetModificationInfo(camera, ModificationType.Added);
		}

		private static IEnumerable<ModificationInfo> GetRemovedModificationInfoList(IEnumerable<SecChannel> removedCameras)
		{
			return from camera in removedCameras
				   select GetModificationInfo(camera, ModificationType.Removed);
		}

		private IEnumerable<ModificationInfo> GetChangedModificationInfoList(IEnumerable<SecChannel> modifiedCameras)
		{
			return from camera in modifiedCameras
				   select GetModificationInfo(camera, ModificationType.Changed);
		}

		private void FillAddedCameras()
		{
			_addedChannels.AddRange(from currentCamera in _currentCameras
									where IsCameraNotInInitialConfig(currentCamera)
									select currentCamera);
		}

		private bool IsCameraNotInInitialConfig(SecChannel camera)
		{
			return _initialConfig.ChannelsConfig.GetChannel(camera.Id) == null;
		}

		private bool IsCameraNotInCurrentConfig(SecChannel camera)
		{
			return _currentConfig.ChannelsConfig.GetChannel(camera.Id) == null;
		}

		/// <summary>
		/// A null channel still produces an entry, with Guid.Empty as Id and a null name.
		/// </summary>
		private static ModificationInfo GetModificationInfo(SecChannel channel, ModificationType modificationType)
		{
			if (channel == null)
			{
				return new ModificationInfo(SettingsCategory.Cameras, ConfigStages.DeviceSegments, modificationType, Guid.Empty, null);
			}
			return new ModificationInfo(SettingsCategory.Cameras, ConfigStages.DeviceSegments, modificationType, channel.Id, channel.Name);
		}
	}
}
