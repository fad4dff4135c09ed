/*
 * View model for a camera's sound capture and sound transmission settings, backed by a shared
 * CameraFeaturesSettings. The active flags are written straight into that object, raise change
 * events for listeners and feed two validators whose results are exposed for binding. Whether each
 * feature is supported comes from the device info provider, and an unsupported feature is forced
 * inactive for a single camera. A doorphone locks both features on. Toggling IsTestTransmitSoundOn
 * raises TestTransmitSoundActivated for the view to start or stop a real transmitter, and it
 * relabels the test button.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Gardalor.Config.ConfigProviding;
using Gardalor.GUI;
using Gardalor.GUI.Sound;
using Gardalor.RealTimeFrameProviding;
using Configurator.SettingsValidator.Connection;
using GUISDK.Helpers;
using GUISDK.Validators;
using Localization.Strings.Configurator;

namespace Configurator.TabCameras.TabConnection
{
	using ChannelSettingsEditor = Localization.Strings.Configurator.ChannelSettingsEditor;

	internal class SoundSettingsVm : BaseViewModel, IDisposable
	{
		
		public CameraFeaturesSettings CameraFeatureSettings { get; }
		public event Action TestableSettingsChanged;
		public event Action TreeSettingsChanged;
		public event Action<bool> TestTransmitSoundActivated;

		/// <summary>
		/// Включен ли звук для камер (любое состояние).
		/// Заполняется автоматически.
		/// </summary>
		public bool IsSoundEnabled
		{
			get { return NotifyPropertyGet(() => IsSoundEnabled); }
			set
			{
				NotifyPropertySet(() => IsSoundEnabled, value);
				UpdateSoundActiveSettingsValidator();
				// Switching support off for a single camera also switches the sound off. Group
				// settings keep their possibly mixed value.
				if (value == false && !BasicCameraSettingsVm.IsGroupSettings)
					IsSoundActive = false;
			}
		}

		public bool IsSoundAndTransmitSoundBlocked
		{
			get { return NotifyPropertyGet(() => IsSoundAndTransmitSoundBlocked); }
			set { NotifyPropertySet(() => IsSoundAndTransmitSoundBlocked, value); }
		}

		/// <summary>
		/// Будет ли включен звук для камер после сохранения.
		/// </summary>
		public bool? IsSoundActive
		{
			get { return NotifyPropertyGet(() => IsSoundActive); }
			set
			{
				// Only this flag raises TreeSettingsChanged. Both active flags raise
				// TestableSettingsChanged.
				NotifyPropertySet(() => IsSoundActive, value);
				CameraFeatureSettings.IsSoundActive = value;
				TestableSettingsChanged?.Invoke();
				TreeSettingsChanged?.Invoke();
				UpdateSoundActiveSettingsValidator();
			}
		}

		public BasicCameraSettingsVm BasicCameraSettingsVm
		{
			get { return NotifyPropertyGet(() => BasicCameraSettingsVm); }
			private set { NotifyPropertySet(() => BasicCameraSettingsVm, value); }
		}

		/// <summary>
		/// Включена ли передача звука для камер (любое состояние).
		/// Заполняется автоматически.
		/// </summary>
		public bool IsTransmitSoundEnabled
		{
			get { return NotifyPropertyGet(() => IsTransmitSoundEnabled); }
			set
			{
				NotifyPropertySet(() => IsTransmitSoundEnabled, value);
				UpdateSoundTransmitSettingsValidator();
				if (value == false && !BasicCameraSettingsVm.IsGroupSettings)
					IsTransmitSoundActive = false;
			}
		}

		/// <summary>
		/// Будет ли передача звука для камер после сохранения.
		/// </summary>
		public bool? IsTransmitSoundActive
		{
			get { return NotifyPropertyGet(() => IsTransmitSoundActive); }
			set
			{
				NotifyPropertySet(() => IsTransmitSoundActive, value);
				CameraFeatureSettings.IsTransmitSoundActive = value;
				TestableSettingsChanged?.Invoke();
				UpdateSoundTransmitSettingsValidator();
			}
		}

		/// <summary>
		/// Setting this drives the test through TransmitSoundOnActiveChanged, including setting it
		/// to false when a start fails.
		/// </summary>
		public bool IsTestTransmitSoundOn
		{
			get { return NotifyPropertyGet(() => IsTestTransmitSoundOn); }
			set
			{
				NotifyPropertySet(() => IsTestTransmitSoundOn, value);
				TransmitSoundOnActiveChanged();
			}
		}

		public string BTransmitSoundStatus
		{
			get { return NotifyPropertyGet(() => BTransmitSoundStatus); }
			set { NotifyPropertySet(() => BTransmitSoundStatus, value); }
		}

		public ValidationResult SoundActiveValidationResult
		{
			get { return NotifyPropertyGet(() => SoundActiveValidationResult); }
			private set { NotifyPropertySet(() => SoundActiveValidationResult, value); }
		}

		private readonly SoundSettingsValidator _soundActiveValidator;
		private readonly TransmitSoundSettingsValidator _soundTransmitValidator;

		public IFrameDecodingService FrameDecodingService { get; }
		public IServerForChannelResolver ServerForChannelResolver { get; }
		public IRtChannelsProvider RtChannelsProvider { get; }

		public ValidationResult SoundTransmitValidationResult
		{
			get { return NotifyPropertyGet(() => SoundTransmitValidationResult); }
			private set { NotifyPropertySet(() => SoundTransmitValidationResult, value); }
		}

		public System.Collections.Generic.List<DeviceDescription> SoundDeviceDescriptions
		{
			get
			{
				// Listing capture devices first turns off any running transmit test. An empty list
				// is returned when none are reported.
				IsTestTransmitSoundOn = false;
				var descriptions = SoundCapturer.GetAvailableDevices();
				return descriptions == null
					? new System.Collections.Generic.List<DeviceDescription>()
					: descriptions.ToList();
			}
		}

		public SoundSettingsVm(
			IDeviceInfoProvider deviceInfoProvider,
			CameraFeaturesSettings cameraFeatureSettings,
			IFrameDecodingService frameDecodingService,
			IServerForChannelResolver serverForChannelResolver,
			IRtChannelsProvider rtChannelsProvider,
			IChannelConnectionSettings channelConnectionSettings,
			BasicCameraSettingsVm basicCameraSettingsVm)
		{
			CameraFeatureSettings = cameraFeatureSettings;
			ServerForChannelResolver = serverForChannelResolver;
			FrameDecodingService = frameDecodingService;
			RtChannelsProvider = rtChannelsProvider;
			BasicCameraSettingsVm = basicCameraSettingsVm;

			// Both validators are created before the device type check, so they exist even when
			// the type id is Guid.Empty and the constructor returns early.
			_soundActiveValidator = new SoundSettingsValidator(channelConnectionSettings, BasicCameraSettingsVm);
			_soundActiveValidator.ValidationStatusChanged += SoundActiveValidatorOnValidationStatusChanged;

			_soundTransmitValidator = new TransmitSoundSettingsValidator(channelConnectionSettings, BasicCameraSettingsVm);
			_soundTransmitValidator.ValidationStatusChanged += SoundTransmitValidatorOnValidationStatusChanged;

			if (basicCameraSettingsVm.DevTypeId == Guid.Empty)
				return;

			IsSoundEnabled = deviceInfoProvider.SoundIsSupported(basicCameraSettingsVm.DevTypeId);
			IsTransmitSoundEnabled = deviceInfoProvider.OutputSoundIsSupported(basicCameraSettingsVm.DevTypeId);
			// The stored values are copied in only when the feature is supported. Otherwise the
			// enabled setter above has already forced them off for a single camera.
			if (IsSoundEnabled)
			{
				IsSoundActive = CameraFeatureSettings.IsSoundActive;
			}
			if (IsTransmitSoundEnabled)
			{
				IsTransmitSoundActive = CameraFeatureSettings.IsTransmitSoundActive;
			}

			BTransmitSoundStatus = Localization.Strings.Configurator.ChannelSettingsEditor.SoundTransmitTest;
			var isDoorphone = basicCameraSettingsVm.IsDoorphone;
			// IsDoorphone is nullable, so only an explicit true locks both features on. Null or
			// false leaves them editable.
			if (isDoorphone == true)
			{
				IsSoundAndTransmitSoundBlocked = true;
				IsSoundActive = true;
				IsTransmitSoundActive = true;
			}
			else
				IsSoundAndTransmitSoundBlocked = false;
		}

		/// <summary>
		/// Clears all three events, dropping every subscriber the view model held.
		/// </summary>
		public void Dispose()
		{
			TestableSettingsChanged = null;
			TreeSettingsChanged = null;
			TestTransmitSoundActivated = null;
		}

		private void TransmitSoundOnActiveChanged()
		{
			// Example: if starting the test throws, the exception is logged and the flag is set to
			// false. That re-enters this method through the else branch, which asks the view to
			// stop and restores the button label.
			if (IsTestTransmitSoundOn)
			{
				try
				{
					TestTransmitSoundActivated?.Invoke(true);
					BTransmitSoundStatus = Localization.Strings.Configurator.ChannelSettingsEditor.Talk;
				}
				catch (Exception exception)
				{
					Logger.LogException(exception, @"Ошибка при определении кодека для передачи звука");
					IsTestTransmitSoundOn = false;
				}
			}
			else
			{
				TestTransmitSoundActivated?.Invoke(false);
				BTransmitSoundStatus = Localization.Strings.Configurator.ChannelSettingsEditor.SoundTransmitTest;
			}
		}

		/// <summary>
		/// The validators are given the nullable active flag itself, so null (mixed group state) is
		/// validated as it stands.
		/// </summary>
		private void UpdateSoundActiveSettingsValidator()
		{
			_soundActiveValidator.UpdateValidationObject(IsSoundActive);
		}

		private void UpdateSoundTransmitSettingsValidator()
		{
			_soundTransmitValidator.UpdateValidationObject(IsTransmitSoundActive);
		}

		private void SoundTransmitValidatorOnValidationStatusChanged(ValidationResult validationResult)
		{
			SoundTransmitValidationResult = validationResult;
		}

		private void SoundActiveValidatorOnValidationStatusChanged(ValidationResult validationResult)
		{
			SoundActiveValidationResult = validationResult;
		}
	}
}
