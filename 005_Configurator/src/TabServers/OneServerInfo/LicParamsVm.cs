/*
 * View model for one server's license panel: it turns a LicParams object and the current
 * configuration into a list of name/value rows, pairing each licensed limit with how many channels
 * bound to this server use it. The constructor fills the rows once, and UpdateLicenseInfo refills
 * them later by updating rows in place by option name. The update command checks the server's
 * state, runs the license installer and raises NewLicenseKeyWasInstalled on success. The copy
 * command puts KeyIdentificator on the clipboard and shows a tooltip that a 3-second timer hides
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Gardalor;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using Gardalor.GUI;
using Configurator.Common;
using Configurator.LicenseInstall;
using Configurator.TabServers.ListServers;
using GUISDK.Helpers;
using Localization;
using Timer = System.Windows.Forms.Timer;
using Strings = Localization.Strings;

namespace Configurator.TabServers.OneServerInfo
{
	class LicParamsVm : BaseViewModel, IDisposable
	{
		private readonly IUserInteractiveService _userInteractiveService;
		private readonly SecServer _secServer;
		private readonly IAdvancedConfigProvider _configProvider;
		private readonly IWaitDialog _waitDialog;
		private readonly ConfiguratorServerInfo _configuratorServerInfo;
		private readonly CommonConfig _config;

		public LicParamsVm(LicParams licParams, Gardalor.ClientServer.ServerInfo serverInfo, IUserInteractiveService userInteractiveService,
			SecServer secServer, IAdvancedConfigProvider configProvider, IWaitDialog waitDialog, ConfiguratorServerInfo configuratorServerInfo, CommonConfig config)
		{
			_userInteractiveService = userInteractiveService;
			_secServer = secServer;
			_configProvider = configProvider;
			this._waitDialog = waitDialog;
			_configuratorServerInfo = configuratorServerInfo;
			_config = config;

		    // The update action is offered at all only outside SaaS mode.
		    IsUpdateLicenseAvailable = !Security.IsSaasMode();

		    // Enabled only when server info was supplied and its state is MasterPete or SlavePete;
		    // a null serverInfo leaves the button disabled.
		    IsUpdateLicenseEnabled = serverInfo != null && (serverInfo.ServerState == ServerStates.MasterPete || serverInfo.ServerState == ServerStates.SlavePete);

			UpdateLicenseCommand = new RelayCommand(UpdateSelectedServerLicense);
			CopyLicenceKeyToBufferCommand = new RelayCommand(CopyLicenceToBuffer);

			// The collection must exist before FillLicInfo runs, since AddOrUpdateLicParamItem
			// searches and appends to it.
			LicParams = new ObservableCollection<LicParamsItemVm>();

            if (licParams == null)
			{
				LicParamsAreEmpty = true;
			}
			else
			{
				FillLicInfo(licParams);
			}			

            // Drives the copy tooltip: each tick clears KeyTooltipIsActive, so the tooltip
            // disappears about 3000 ms after the last copy.
            _timer = new Timer { Interval = 3000 };
            _timer.Tick += TimerOnTick;
        }

        public bool IsUpdateLicenseAvailable { get; }

        public bool IsUpdateLicenseEnabled
		{
			get { return NotifyPropertyGet(() => IsUpdateLicenseEnabled); }
			private set { NotifyPropertySet(() => IsUpdateLicenseEnabled, value); }
		}

        public ObservableCollection<LicParamsItemVm> LicParams
		{
			get { return NotifyPropertyGet(() => LicParams); }
			private set { NotifyPropertySet(() => LicParams, value); }
		}

		public System.Windows.Input.ICommand UpdateLicenseCommand
		{
			get { return NotifyPropertyGet(() => UpdateLicenseCommand); }
			set { NotifyPropertySet(() => UpdateLicenseCommand, value); }
		}

		public System.Windows.Input.ICommand CopyLicenceKeyToBufferCommand
		{
			get { return NotifyPropertyGet(() => CopyLicenceKeyToBufferCommand); }
			set { NotifyPropertySet(() => CopyLicenceKeyToBufferCommand, value); }
		}

		public string KeyIdentificator
		{
			get { return NotifyPropertyGet(() => KeyIdentificator); }
			set { NotifyPropertySet(() => KeyIdentificator, value); }
		}

		public event Action NewLicenseKeyWasInstalled;

		public bool LicParamsAreEmpty
		{
			get { return NotifyPropertyGet(() => LicParamsAreEmpty); }
			set { NotifyPropertySet(() => LicParamsAreEmpty, value); }
		}

	    public void Dispose()
	    {
	        // Stops the tooltip timer so no tick fires after the view model is discarded.
	        _timer.Stop();
	    }
	    public bool KeyTooltipIsActive
		{
			get { return NotifyPropertyGet(() => KeyTooltipIsActive); }
			set { NotifyPropertySet(() => KeyTooltipIsActive, value); }
		}

		/// <summary>
		/// With null the method only sets LicParamsAreEmpty and leaves existing rows as they are.
		/// Otherwise the refill goes through Invoking.BeginInvokeIfRequired and may run after this
		/// method returns.
		/// </summary>
		public void UpdateLicenseInfo(LicParams licParams)
		{
			if (licParams == null)
			{
				LicParamsAreEmpty = true;
				return;
			}


			Invoking.BeginInvokeIfRequired(() =>
			{
				FillLicInfo(licParams);
			});
		}

		/// <summary>
		/// Rows are matched by their localized option name, so a repeated call updates values in
		/// place and keeps the row order set by the first call. Rows are only added or updated
		/// here, never removed, and rows shown only under a condition appear only while it holds.
		/// </summary>
		private void FillLicInfo(LicParams licParams)
		{
			string systemEdition = LicenseCheckHelper.GetSystemEditionString(LicenseCheckHelper.DetermineSystemEdition(licParams));
			string productEdition = LicenseCheckHelper.GetProductEditionString(LicenseCheckHelper.DetermineProductEdition(licParams));
			// An "Ultra" product edition is shown alone; any other is prefixed with the system
			// edition, e.g. "X Standard".
			string productValue = productEdition == "Ultra" ? productEdition : $"{systemEdition} {productEdition}";

			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.ProductType, productValue, string.Empty);


			if (licParams.IsTimeLimited)
			{
				string timeLimitValue = licParams.TimeLimitStringValue;
				AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.TimeLimit, timeLimitValue, string.Empty);
			}

			string language = LicLanguageHelper.CultureToString(licParams.Language);
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.Language, language, string.Empty);

			if (licParams.IsMaxClientsLimited)
			{
				string maxUsersValue = licParams.MaxClients.ToString();
				AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.MaxClients, maxUsersValue, string.Empty);
			}

			// Camera usage counts every binding whose ServerId is this server, disabled channels
			// included, unlike the feature counts below.
			int cameraChannelBindings = _config.ChannelsBindings.Values.Count(a => a.ServerId == _secServer.Id);
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.IPCameraLicenceCount, cameraChannelBindings, licParams.MaxCameras);

			// Reserved usage counts bindings that name this server as the reserve, which are
			// separate from the bindings counted above.
			int reservedChannelBindings = _config.ChannelsBindings.Values.Count(a => a.ReservedServerId == _secServer.Id);
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.ReservedChannels, reservedChannelBindings, licParams.MaxReservedChannels);

			// Collects the channels served by this server; each binding key is looked up in
			// ChannelsConfig.
			var channels = new List<SecChannel>();

			foreach (var channelBindings in _config.ChannelsBindings)
			{
				SecChannel channel = _config.ChannelsConfig.GetChannel(channelBindings.Key);
				if (channelBindings.Value.ServerId == _secServer.Id)
				{
					channels.Add(channel);
				}
			}

			// All per-feature counts below use only enabled channels.
			var enableChannels = channels.Where(channel => !channel.IsDisabled).ToList();

			var registratorChannelCount = enableChannels.Count(a => a.IsOnlyRegistratorChannel);		    
		    AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.RegistratorChannels, registratorChannelCount, licParams.RegistratorChannels);

			var audioCount = enableChannels.Count(a => a.IsSoundOn);
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.AudioUnitsCount, audioCount, licParams.MaxSoundChannels);

			var ptzCountChannels = enableChannels.Count(a => a.IsPTZ);
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.PTZUnitsCount, ptzCountChannels, licParams.MaxPTZChannels);

			// From here each feature count is the number of enabled channels with the analyst of
			// the given identifier attached, shown against the matching Max limit from the
			// license.
			var fishEyeCountChannels = enableChannels.Count(a => a.IsAttachedAnalyst("A20F7DEA-F95E-4259-854D-85A2CC3D63D2"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.FishEye, fishEyeCountChannels, licParams.MaxFishEyeChannels);

			var interactiveSearchCount = enableChannels.Count(a => a.IsInteractiveSearchEnabled);
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.InteractiveSearchUnitsCount, interactiveSearchCount, licParams.MaxInteractiveSearchChannels);

			var faceDetectorsCount = enableChannels.Count(a => a.IsFaceDetectorEnabled);
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.FaceDetectorsUnitsCount, faceDetectorsCount, licParams.MaxFaceDetectorChannels);

			// A channel counts once even if both identifiers are attached to it.
			var faceRecognitionCount = enableChannels.Count(a => a.IsAttachedAnalyst("a202c213-5e53-4ba0-93a3-a761274bcba8") ||
																a.IsAttachedAnalyst("90CCBB3C-1394-4C55-AF89-C160679F05D0"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.FaceRecognitionCount, faceRecognitionCount, licParams.MaxFaceRecognChannels);

			// The database size is a plain value row with no used count, so it is never flagged as
			// exceeded.
			if (licParams.IsFaceRecognDatabaseLimited)
			{
				AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.FaceRecognLicenses, licParams.MaxFaceRecognDatabaseSize.ToString(), string.Empty);
			}

			var plateRecognitionCount = enableChannels.Count(a => a.IsAttachedAnalyst("b102c212-4e53-3ba0-83a3-e761274bcba9"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.PlateRecognitionCount, plateRecognitionCount, licParams.MaxPlateRecognChannels);

			var automarshalCount = enableChannels.Count(a => a.IsAttachedAnalyst("5E779E1C-6AC9-4561-A004-1F4B11760B31"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.AutomarshalCount, automarshalCount, licParams.MaxAutoMarshalChannels);

			var peopleCountCount = enableChannels.Count(a => a.IsAttachedAnalyst("3FD6A594-8795-44F9-B1E1-8D53112E518C"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.PeopleCntCount, peopleCountCount, licParams.MaxPeopleCntChannels);

			var peopleCount3DCount = enableChannels.Count(a => a.IsAttachedAnalyst("19E81851-F745-4F71-AE70-1D4B7BC3900B"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.PeopleCnt3DCount, peopleCount3DCount, licParams.MaxPeopleCnt3DChannels);

			var trackingCount = enableChannels.Count(a => a.IsAttachedAnalyst("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.TrackingCount, trackingCount, licParams.MaxTrackingChannels);

			var crowdCount = enableChannels.Count(a => a.IsAttachedAnalyst("65051ABD-6493-4078-A187-628A1E04FCEF"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.CrowdCountingCount, crowdCount, licParams.MaxCrowdCountingChannels);

			var heatMapCount = enableChannels.Count(a => a.IsAttachedAnalyst("EDF48EE0-78B0-45C0-93A0-98E739996124"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.HeatMapChannels, heatMapCount, licParams.MaxHeatMapChannels);

			var queueCounterCount = enableChannels.Count(a => a.IsAttachedAnalyst("35FC4843-AE5F-4954-8C38-B899224ED576"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.QueueCounterChannels, queueCounterCount, licParams.MaxQueueCounterChannels);

			var abandonedObjectCount = enableChannels.Count(a => a.IsAttachedAnalyst("EDF48EE0-55B0-75C0-93A0-98E739AA6124"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.AbandonmentObjectChannels, abandonedObjectCount, licParams.MaxAbandonedObjectChannels);

			var fireAndSmokeCount = enableChannels.Count(a => a.IsAttachedAnalyst("F41B3543-2738-4D8B-9FCE-E2399A7E9220"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.FireAndSmoke, fireAndSmokeCount, licParams.MaxFireAndSmokeChannels);

			var personalControlCount = enableChannels.Count(a => a.IsAttachedAnalyst("C1E048A3-362B-4902-B588-51EA50A4B497"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.PersonalControl, personalControlCount, licParams.MaxPersonalControlChannels);

			var loudSoundCount = enableChannels.Count(a => a.SoundDetectorEnable);
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.LoudSound, loudSoundCount, licParams.MaxLoudSoundChannels);			

			var hardhatDetectorCount = enableChannels.Count(a => a.IsAttachedAnalyst("AC4507D5-3F91-43B2-BD43-7832E7A984AD"));
			AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.HardHatDetectionCount, hardhatDetectorCount, licParams.MaxHardHatDetectionChannels);
			
			var productEditions = LicenseCheckHelper.DetermineProductEdition(licParams);

			// The videowall row is shown only for Standard and Ultimate product editions.
			if (productEditions == ProductEditions.Standard || productEditions == ProductEditions.Ultimate)
			{
				string videowallValue = licParams.VideowallEnabled ? Strings.GUI.Videowall.VideowallLicEnabled : Strings.GUI.Videowall.VideowallLicDisabled;
				AddOrUpdateLicParamItem(Strings.Configurator.LicParamsViewer.Videowall, videowallValue, string.Empty);
			}
		}

		/// <summary>
		/// For count rows optionValue holds the licensed maximum and usedCount the number in use;
		/// plain value rows pass an empty usedCount.
		/// </summary>
		private void AddOrUpdateLicParamItem(string optionName, string optionValue, string usedCount)
		{
			LicParamsItemVm existingParam = LicParams.FirstOrDefault(licParam => licParam.OptionName == optionName);
			if (existingParam != null)
			{
				existingParam.OptionValue = optionValue;
				existingParam.UsedCount = usedCount;

				// Plain value rows stop here, so their exceeded flag is never computed from text
				// that is not a number.
				if (usedCount == string.Empty)
				{
					return;
				}

				// Example: a limit of 4 with 5 channels in use gives "4" and "5", so 5 > 4 marks
				// the row as exceeded; equal counts do not.
				existingParam.IsCountLicensesExceeded = Convert.ToInt32(usedCount) > Convert.ToInt32(optionValue);
			}
			else
			{
				// A new row gets its values only through the constructor; the exceeded flag is not
				// set in this method.
				var newItem = new LicParamsItemVm(optionName, optionValue, usedCount);
				LicParams.Add(newItem);
			}
		}

		/// <summary>
		/// Converts both counts to strings and passes the maximum as the value and the used count
		/// as usedCount, matching the string overload's order.
		/// </summary>
		private void AddOrUpdateLicParamItem(string header, int usedLicenseCount, int maxLicenseCount)
		{
			string maxCount = maxLicenseCount.ToString();
			string used = usedLicenseCount.ToString();

			AddOrUpdateLicParamItem(header, maxCount, used);
		}

		private readonly Timer _timer;

		private void TimerOnTick(object sender, EventArgs eventArgs)
		{
			KeyTooltipIsActive = false;
		}

		private void CopyLicenceToBuffer(object o)
		{
			// Copies the key and shows the tooltip; restarting the timer gives the full 3 seconds
			// again on each copy.
			System.Windows.Clipboard.SetText(KeyIdentificator);
			KeyTooltipIsActive = true;
			_timer.Stop();
			_timer.Start();
		}

		/// <summary>
		/// The steps run in order: check the server's actual state, ask whether a restart-requiring
		/// operation may proceed, run the installer, then update state. Any failed step returns
		/// early without changing anything.
		/// </summary>
		private async void UpdateSelectedServerLicense(object o)
		{
			// The wait dialog covers only the asynchronous state check and is closed before any
			// message is shown.
			_waitDialog.ShowAndRun(1, Strings.Configurator.ServersTab.CheckServerState, true, "");
		    ServerState result = await ServersOperationHelper.GetActualServerStateAsync(_secServer.Id, _configProvider, _config);
		    _waitDialog.Close();

			if (result == ServerState.NotExist)
			{
				_userInteractiveService.ShowInfo(Strings.ConfigStorage.Errors.ServerMissingInConfigurationError);
				return;
			}

			if (result == ServerState.Unavailable)
			{
				_userInteractiveService.ShowInfo(Strings.Configurator.ServerSettingsEditor.ServerUnavailable);
				return;
			}

		    if (result == ServerState.ConfigChanged)
		    {
		        _userInteractiveService.ShowInfo(Strings.Configurator.ServerSettingsEditor.NotActualConfiguration);
		        return;
		    }

			// Returning false from the interactive service ends the update quietly with no
			// message.
			if (!_userInteractiveService.CanDoOperationRequiringRestart())
			{
				return;
			}

			AuthInfo authInfo = _configuratorServerInfo.Credentials.ConvertToAuthInfo();
			// Connects to the server's IP and port with the configurator's stored credentials; any
			// status other than Succeeded leaves the panel unchanged.
			var execResult = LicenseInstallerConstructor.CreateAndStart(_secServer.Ip, _secServer.Port, authInfo);
			if (execResult != LicenseInstallationStatus.Succeeded)
			{
				return;
			}

			// After a successful install the button is disabled and the shown key cleared, and
			// subscribers are told to reload the license data.
			IsUpdateLicenseEnabled = false;
			KeyIdentificator = string.Empty;

			NewLicenseKeyWasInstalled?.Invoke();
		}
	}
}
