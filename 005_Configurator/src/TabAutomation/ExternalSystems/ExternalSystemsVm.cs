/*
 * Builds the view model for a channel's external systems list, with one ExternalSystemItem per
 * event processor type reported by the provider. Each item turns its processor on or off for the
 * channel and opens the processor's own settings editor. Settings come in two parts, both keyed by
 * the processor type's GUID. The channel-specific bytes are kept on the channel through
 * IChannelEventProcessorsSettings, and the general bytes are kept through IPluginSettings.
 * OpenSettings deserializes both parts, hands them to a fresh processor instance for editing, and
 * serializes whatever comes back into the same two stores.
 */
using System;
using System.Collections.ObjectModel;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using GUISDK.Helpers;
using Localization;

namespace Configurator.TabAutomation.ExternalSystems
{
	internal class ExternalSystemsVm : BaseViewModel
	{
		public bool AreExternalSettingsEnabled
		{
			get
			{
				return NotifyPropertyGet(() => AreExternalSettingsEnabled);
			}
			private set
			{
				NotifyPropertySet(() => AreExternalSettingsEnabled, value);
			}
		}

		public ObservableCollection<ExternalSystemItem> ExternalSystems
		{
			get;
			private set;
		}

		public ExternalSystemsVm(
								 IChannelEventProcessorsSettings channelEventProcessorsSettings,
								 Configurator.TabCameras.TabAnalyze.IPluginSettings pluginSettings,
								 IEventProcessorsProvider eventProcessorsProvider,
								 bool isPerseeDevice,
								 bool isAnalyticsDisabled,
								 bool canUserModifyCameras)
		{
			this.ExternalSystems = new ObservableCollection<ExternalSystemItem>();
			FillExternalSystems(channelEventProcessorsSettings, pluginSettings, eventProcessorsProvider);

			// The section is enabled only when all three conditions hold. For example, a Persee
			// device disables it even when analytics are enabled and the user can modify cameras.
			AreExternalSettingsEnabled = !isPerseeDevice && !isAnalyticsDisabled && canUserModifyCameras;
		}

		private void FillExternalSystems(
										 IChannelEventProcessorsSettings channelEventProcessorsSettings,
										 Configurator.TabCameras.TabAnalyze.IPluginSettings pluginSettings,
										 IEventProcessorsProvider eventProcessorsProvider)
		{
			var externalSystems = eventProcessorsProvider.GetEventProcessors();
			foreach (var externalSystem in externalSystems)
			{
				var externalSystemItem = new ExternalSystemItem(externalSystem, channelEventProcessorsSettings, pluginSettings);
				ExternalSystems.Add(externalSystemItem);
			}
		}
	}

	/// <summary>
	/// One row of the external systems list. It links one processor type to the channel store and
	/// the plugin store.
	/// </summary>
	internal class ExternalSystemItem : BaseViewModel
	{
		private readonly EventProcessorInfo _externalSystem;
		private readonly IChannelEventProcessorsSettings _channelEventProcessorsSettings;
		private readonly Configurator.TabCameras.TabAnalyze.IPluginSettings _pluginSettings;
		private readonly Guid _eventProcessorId;

		public ExternalSystemItem(
								  EventProcessorInfo externalSystem,
								  IChannelEventProcessorsSettings channelEventProcessorsSettings,
								  Configurator.TabCameras.TabAnalyze.IPluginSettings pluginSettings)
		{
			_externalSystem = externalSystem;
			_channelEventProcessorsSettings = channelEventProcessorsSettings;
			_pluginSettings = pluginSettings;
			// This GUID is the key used in both the channel store and the plugin store.
			_eventProcessorId = externalSystem.ProcessorType.GUID;

			Name = externalSystem.DisplayName;

			OpenSettingsCommand = new RelayCommand(OpenSettings);
			// Goes through the IsActive setter. When the stored value differs,
			// SwitchExternalSystem also runs during construction.
			IsActive = _channelEventProcessorsSettings.IsEventProcessorAttached(_eventProcessorId);
		}

		public System.Windows.Input.ICommand OpenSettingsCommand
		{
			get
			{
				return NotifyPropertyGet(() => OpenSettingsCommand);
			}
			private set
			{
				NotifyPropertySet(() => OpenSettingsCommand, value);
			}
		}

		public string Name
		{
			get
			{
				return NotifyPropertyGet(() => Name);
			}
			private set
			{
				NotifyPropertySet(() => Name, value);
			}
		}

		public bool IsActive
		{
			get
			{
				return NotifyPropertyGet(() => IsActive);
			}
			set
			{
				// Returns early when the value is unchanged, so a binding that re-sends the same
				// value does not attach or detach the processor again.
				if (value == IsActive)
				{
					return;
				}

				NotifyPropertySet(() => IsActive, value);
				SwitchExternalSystem(value);
			}
		}

		private void SwitchExternalSystem(bool isActive)
		{
			if (isActive)
			{
				TurnOnExternalSystem();
			}
			else
			{
				TurnOffExternalSystem();
			}
		}

		private void TurnOnExternalSystem()
		{
			// Attaches the processor only once. A placeholder settings entry is added only when
			// none exists, so bytes that are already stored are kept.
			if (!_channelEventProcessorsSettings.IsEventProcessorAttached(_eventProcessorId))
			{
				_channelEventProcessorsSettings.AddAttachedEventProcessor(_eventProcessorId);

				if (!_channelEventProcessorsSettings.HasEventProcessorSettings(_eventProcessorId))
				{
					_channelEventProcessorsSettings.AddEmptyEventProcessorSettings(_eventProcessorId);
				}
			}

			// Runs on every turn-on, including when the processor was already attached.
			_pluginSettings.AddEmptyPluginSettings(_eventProcessorId);
		}

		private void TurnOffExternalSystem()
		{
			// Turning off drops both the attachment and the channel-specific settings. The general
			// plugin settings are not touched here.
			_channelEventProcessorsSettings.RemoveAttachedEventProcessor(_eventProcessorId);
			_channelEventProcessorsSettings.RemoveEventProcessorSettings(_eventProcessorId);
		}

		private void OpenSettings(object o)
		{
			// The flow is to read the stored settings, let the processor edit them, and write the
			// result back. A null result leaves both stores unchanged.
			var oldSettings = GetInitialSettings();
			var newSettings = TryGetPluginSettings(oldSettings);
			if (newSettings == null)
			{
				return;
			}

			ChangeSettings(newSettings.Value);
		}

		private Gardalor.PluginSettings GetInitialSettings()
		{
			var settings = new Gardalor.PluginSettings
				{
					channelSpecificSettings = null,
					generalSettings = null
				};
			// A deserialization error is logged and the partly filled settings are still returned.
			// For example, if general settings fail to deserialize, the channel-specific part that
			// was already read is kept.
			try
			{
				byte[] channelSpecSettings;
				var getSuccessSpec = _channelEventProcessorsSettings.TryGetSettings(_eventProcessorId, out channelSpecSettings);
				// Null bytes, such as the placeholder added on turn-on, are treated as "no
				// channel-specific settings".
				if (getSuccessSpec && channelSpecSettings != null)
				{
					settings.channelSpecificSettings = SettingsSerializer.DeserializeChannelSettings(channelSpecSettings);
				}

				var commonSettings = _pluginSettings.GetPluginSettings(_eventProcessorId);
				// An empty array counts as "no general settings", the same as null.
				if (commonSettings != null && commonSettings.Length != 0)
				{
					settings.generalSettings = SettingsSerializer.DeserializeGeneralSettings(commonSettings);
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, "Fail try deSerialize settings object");
			}

			return settings;
		}

		private Gardalor.PluginSettings? TryGetPluginSettings(Gardalor.PluginSettings oldSettings)
		{
			try
			{
				// A new processor instance is created on each call through its parameterless
				// constructor. Any failure here or in SetSettings is logged and yields null.
				var eventProcessor = Activator.CreateInstance(_externalSystem.ProcessorType) as EventProcessor;
				return eventProcessor.SetSettings(oldSettings);
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, String.Format("error while create settings for external event processor {0}", _externalSystem.ProcessorType));
			}

			return null;
		}

		private void ChangeSettings(Gardalor.PluginSettings newSettings)
		{
			try
			{
				// Null channel-specific settings remove the channel entry instead of storing null.
				// Null general settings clear the plugin entry.
				if (newSettings.channelSpecificSettings != null)
				{
					var bytesSpecifSettings = SettingsSerializer.Serialize(newSettings.channelSpecificSettings);
					_channelEventProcessorsSettings.ReplaceSettings(_eventProcessorId, bytesSpecifSettings);
				}
				else
				{
					_channelEventProcessorsSettings.RemoveEventProcessorSettings(_eventProcessorId);
				}

				if (newSettings.generalSettings != null)
				{
					var bytesCommonSettings = SettingsSerializer.Serialize(newSettings.generalSettings);
					_pluginSettings.ReplacePluginSettings(_eventProcessorId, bytesCommonSettings);
				}
				else
				{
					_pluginSettings.ClearPluginSettings(_eventProcessorId);
				}
			}
			catch (Exception ex)
			{

				// When serialization fails partway, any store update made before the failure
				// stays. For example, the channel bytes may already be replaced while the general
				// settings are not.
				Logger.LogError(ex, "Fail try serialize settings object");
			}
		}
	}
}
