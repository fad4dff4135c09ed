/*
 * Drives the connection test panel for one camera channel and reports the test outcome as a
 * validation result. StartTestCommand shows the panel and dispatches StreamQuery, which checks
 * that a device type and stream formats are chosen, then marks testing as started and raises
 * TestingStarted. Stopping, closing the panel and toggling extended testing all go through
 * ClearPreview, which resets that state and raises TestingStopped. Outcomes passed to
 * ChangeTestResult are stored per channel Id and fed to the validator, whose
 * ValidationStatusChanged event refreshes TestValidationResult and raises ValidationResultChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using Gardalor.Queues;
using ConnectionStatus = Configurator.Diagnostic.ConnectionStatus;
using Configurator.Common;
using Configurator.Diagnostic;
using Configurator.Diagnostic.StatisticCollector;
using Configurator.MainMenu;
using Configurator.Properties;
using Configurator.SettingsValidator.Connection;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabCameras.TestConnection
{
	internal class ChannelConnectionTestingVm : BaseViewModel, IPingSenderFactory, IValidationResultProvider
	{
		public event Action ValidationResultChanged;
		public event Action TestingStopped;
		public event Action<bool> ExtendedTestingValueChanged;
		public event Action TestingStarted;

		public ICommand StopTestCommand { get { return NotifyPropertyGet(() => StopTestCommand); } private set { NotifyPropertySet(() => StopTestCommand, value); } }
		public ICommand StartTestCommand { get { return NotifyPropertyGet(() => StartTestCommand); } private set { NotifyPropertySet(() => StartTestCommand, value); } }
		public ICommand CloseTestingPanelCommand { get { return NotifyPropertyGet(() => CloseTestingPanelCommand); } private set { NotifyPropertySet(() => CloseTestingPanelCommand, value); } }
		public bool IsTestingStarted { get { return NotifyPropertyGet(() => IsTestingStarted); } set { NotifyPropertySet(() => IsTestingStarted, value); } }
		public bool? IsAltStreamEnabled { get { return NotifyPropertyGet(() => IsAltStreamEnabled); } private set { NotifyPropertySet(() => IsAltStreamEnabled, value); } }
		public bool? IsSoundEnabled { get { return NotifyPropertyGet(() => IsSoundEnabled); } private set { NotifyPropertySet(() => IsSoundEnabled, value); } }

		public ChannelStreamTypes SoundStreamType;

		/// <summary>
		/// Every set, even with an unchanged value, stops a running test through ClearPreview and
		/// then passes the new value to ExtendedTestingValueChanged subscribers.
		/// </summary>
		public bool IsExtendedTesting
		{
			get { return NotifyPropertyGet(() => IsExtendedTesting); }
			set
			{
				NotifyPropertySet(() => IsExtendedTesting, value);
				ClearPreview();
				if (ExtendedTestingValueChanged != null)
					ExtendedTestingValueChanged(value);
			}
		}

		public bool CamLogIsEnabled { get { return NotifyPropertyGet(() => CamLogIsEnabled); } private set { NotifyPropertySet(() => CamLogIsEnabled, value); } }
		public bool IsTestingPanelVisible { get { return NotifyPropertyGet(() => IsTestingPanelVisible); } private set { NotifyPropertySet(() => IsTestingPanelVisible, value); } }
		public string MainConType { get { return NotifyPropertyGet(() => MainConType); } set { NotifyPropertySet(() => MainConType, value); } }
		public string AltConType { get { return NotifyPropertyGet(() => AltConType); } private set { NotifyPropertySet(() => AltConType, value); } }

		/// <summary>
		/// The setter mirrors the value into the camera features as an int, truncating toward zero:
		/// 57.8 is kept here but stored there as 57. ChannelConnectionSettings must already be set
		/// when this is assigned.
		/// </summary>
		public double SoundVolume
		{
			get { return NotifyPropertyGet(() => SoundVolume); }
			set
			{
				NotifyPropertySet(() => SoundVolume, value);
				ChannelConnectionSettings.CameraFeaturesSettings.SoundVolume = (int)value;
			}
		}

		public ValidationResult TestValidationResult { get { return NotifyPropertyGet(() => TestValidationResult); } set { NotifyPropertySet(() => TestValidationResult, value); } }

		public IChannelConnectionSettings ChannelConnectionSettings { get; private set; }
		public IDeviceInfoProvider DeviceInfoProvider { get; private set; }
		public IWindowPresenter WindowPresenter { get; private set; }
		public IChannelsConfigReader ChannelsConfigReader { get; private set; }
		public INetworkPortsDescriptionsProvider PortsDescriptionsProvider => _portsDescriptionsProvider;
		public INetworkPortAvailabilityCheckerFactory PortAvailabilityCheckerFactory { get; }
		/// <summary>
		/// One frame queue per stream; ClearPreview empties both when a test stops.
		/// </summary>
		private readonly DependentFrameQueue _singleMainFrameQueue = new DependentFrameQueue(10, 5000, false);
		private readonly DependentFrameQueue _singleAltFrameQueue = new DependentFrameQueue(10, 5000, false);
		private readonly ChannelTestValidator _validator;
		private readonly BasicCameraSettingsVm _basicCameraSettingsVm;
		private readonly IChannelsTestingStatusStorage _channelsTestingStatusStorage;
		private readonly INetworkPortsDescriptionsProvider _portsDescriptionsProvider;

		public ChannelConnectionTestingVm(
			INetworkPortsDescriptionsProvider networkPortsDescriptionsProvider,
			INetworkPortAvailabilityCheckerFactory networkPortAvailabilityCheckerFactory,
			IChannelConnectionSettings channelConnectionSettings,
			IDeviceInfoProvider deviceInfoProvider,
			ChannelTestValidator validator,
			IChannelsConfigReader channelsConfigReader,
			IChannelsTestingStatusStorage channelsTestingStatusStorage,
			IWindowPresenter windowPresenter,
			BasicCameraSettingsVm basicCameraSettingsVm)
		{
			PortAvailabilityCheckerFactory = networkPortAvailabilityCheckerFactory;
			_portsDescriptionsProvider = networkPortsDescriptionsProvider;
			DeviceInfoProvider = deviceInfoProvider;
			ChannelsConfigReader = channelsConfigReader;
			_validator = validator;
			_basicCameraSettingsVm = basicCameraSettingsVm;
			WindowPresenter = windowPresenter;
			_channelsTestingStatusStorage = channelsTestingStatusStorage;
			// The stored status for this channel Id goes to the validator before the subscription
			// below, so the first TestValidationResult read further down reflects it.
			ChannelConnectionTestStatus initialStatus = _channelsTestingStatusStorage.GetChannelTestingStatus(channelConnectionSettings.ChannelGeneralSettings.Id);
			validator.SetInitialTestingStatus(initialStatus);
			_validator.ValidationStatusChanged += OnTestButtonValidationStatusChanged;
			// This must be assigned before RefreshFieldsFromSecChannel, which reads these settings
			// and whose SoundVolume setter writes into them.
			ChannelConnectionSettings = channelConnectionSettings;
			// Passing false keeps the stored test status, whereas a later refresh with the default
			// resets it to NotYetRun.
			RefreshFieldsFromSecChannel(false);
			StopTestCommand = new RelayCommand(StopTest);
			StartTestCommand = new RelayCommand(StartStreamTest);
			CloseTestingPanelCommand = new RelayCommand(CloseTestingPanel);
			IsExtendedTesting = false;
			ClearPreview();
			TestValidationResult = _validator.GetTestValidationResult();
			IsTestingPanelVisible = false;
		}

		/// <summary>
		/// Re-reads the alternative stream flag (from the basic camera settings view model), the
		/// sound flag, the volume and the connection-type labels, and by default also marks the
		/// channel as not yet tested.
		/// </summary>
		public void RefreshFieldsFromSecChannel(bool needChangeChannelTestingStatus = true)
		{
			IsAltStreamEnabled = _basicCameraSettingsVm.IsAlternativeStreamActive;
			IsSoundEnabled = ChannelConnectionSettings.CameraFeaturesSettings.IsSoundActive;
			SoundVolume = ChannelConnectionSettings.CameraFeaturesSettings.SoundVolume;
			FillConnectionTypes();
			if (needChangeChannelTestingStatus)
			{
				_channelsTestingStatusStorage.ChangeChannelTestingStatus(
					ChannelConnectionSettings.ChannelGeneralSettings.Id, ChannelConnectionTestStatus.NotYetRun);
			}
		}

		/// <summary>
		/// None is ignored and changes nothing; Error maps to Failed, and any other error type maps
		/// to Success. The new status is saved in the per-channel storage, pushed into the
		/// validator and announced through ValidationResultChanged.
		/// </summary>
		public void ChangeTestResult(ConnectionStatus.ErrorType newDeviceTestingResult)
		{
			if (newDeviceTestingResult == ConnectionStatus.ErrorType.None)
				return;
			ChannelConnectionTestStatus newValidationStatus = newDeviceTestingResult == ConnectionStatus.ErrorType.Error
																? ChannelConnectionTestStatus.Failed
																: ChannelConnectionTestStatus.Success;
			_channelsTestingStatusStorage.ChangeChannelTestingStatus(ChannelConnectionSettings.ChannelGeneralSettings.Id, newValidationStatus);
			_validator.UpdateValidationObject(newValidationStatus);
			ValidationResultChanged?.Invoke();
		}

		/// <summary>
		/// The result is a one-element list holding the current TestValidationResult.
		/// </summary>
		public List<ValidationResult> GetValidationResults()
		{
			return new List<ValidationResult> { TestValidationResult };
		}

		public void ClearPreview()
		{
			// Does nothing unless a test is running, so a repeated stop raises no TestingStopped.
			if (!IsTestingStarted)
				return;
			// The sound stream reverts to main, the labels are blanked and both queues are emptied
			// before TestingStopped is raised, so handlers see the stopped state.
			SoundStreamType = ChannelStreamTypes.Main;
			IsTestingStarted = false;
			AltConType = string.Empty;
			_singleAltFrameQueue.Clear();
			MainConType = string.Empty;
			_singleMainFrameQueue.Clear();
			if (TestingStopped != null)
				TestingStopped();
		}

		private void FillConnectionTypes()
		{
			// A missing or unconfigured channel leaves both labels at their current values.
			if (ChannelConnectionSettings == null || !ChannelConnectionSettings.ChannelGeneralSettings.IsConfigured)
				return;

			NetworkConnectionTypes? type = DeviceInfoProvider.TryFindNetworkConnectionType(ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId, ChannelConnectionSettings.MainStreamSettings.StreamFormat);
			// If no connection type is found for the device and format, the label is left empty.
			MainConType = !type.HasValue ? string.Empty : type.GetDescription();

			// The alternative label is filled only when the general settings mark the alternative
			// stream as active; otherwise AltConType keeps its previous value.
			if (!ChannelConnectionSettings.ChannelGeneralSettings.IsAlternativeStreamActive)
				return;
			type = DeviceInfoProvider.TryFindNetworkConnectionType(ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId, ChannelConnectionSettings.AlternativeStreamSettings.StreamFormat);
			AltConType = !type.HasValue ? string.Empty : type.GetDescription();
		}

		IPingSender IPingSenderFactory.GetPingSender()
		{
			// Pings the base-address part of the channel's address point.
			return new PingSender(UrlHelper.GetAddrPointPart(ChannelConnectionSettings.AddressPoint, AddrPointPart.BaseAddress, ChannelConnectionSettings.AddressPoint));
		}

		/// <summary>
		/// Starts a test; any exception is reported with a message instead of being propagated.
		/// </summary>
		private void StreamQuery()
		{
			try
			{
				if (ChannelConnectionSettings == null)
					return;
				ClearPreview();
				// Because && binds tighter than ||, the alternative format matters only when that
				// stream is active. If a choice is missing, the method returns after ClearPreview
				// with testing still stopped while the panel stays visible.
				if (ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId == Guid.Empty ||
					  ChannelConnectionSettings.MainStreamSettings.StreamFormat == VideoStreamFormats.NotSelected ||
					  ChannelConnectionSettings.ChannelGeneralSettings.IsAlternativeStreamActive &&
					  ChannelConnectionSettings.AlternativeStreamSettings.StreamFormat == VideoStreamFormats.NotSelected)
					return;
				// Both flags are set before TestingStarted fires, so its handlers observe a
				// started test.
				CamLogIsEnabled = true;
				IsTestingStarted = true;
				TestingStarted?.Invoke();
				_portsDescriptionsProvider.RaisePortsDescriptionsChanged();
			}
			catch (Exception ex)
			{
				ErrorReporter.Report(ex, "Ошибка при тестировании камеры");
			}
		}

		private void StopTest(object sender)
		{
			ClearPreview();
		}

		private void OnTestButtonValidationStatusChanged(ValidationResult validationResult)
		{
			TestValidationResult = validationResult;
			ValidationResultChanged?.Invoke();
		}

		private void StartStreamTest(object sender)
		{
			IsTestingPanelVisible = true;
			// The panel becomes visible at once, while StreamQuery is queued through
			// Invoking.BeginInvokeIfRequired instead of running inside the command.
			Invoking.BeginInvokeIfRequired(new Action(StreamQuery));
		}

		private void CloseTestingPanel(object sender)
		{
			IsTestingPanelVisible = false;
			ClearPreview();
		}
	}
}
