/*
 * Edits one channel's archive thinning settings: the minimum and maximum archive depth in days
 * plus two layer editors. Every setter writes its value straight into ChannelArchiveSettings.
 * Minimum depth is validated by a PositiveDoubleValidator only while layer 1 is enabled, and the
 * validator reports back through its ValidationStatusChanged event. The layer enabled flags are
 * kept in step with the layer editors' LayerEnabled in both directions, with guards that stop the
 * updates bouncing back and forth. IsThinningSettingsCorrect combines all validation results into
 * one answer.
 */
using Configurator.SettingsValidator;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabCameras.TabArchive
{
	class ArchiveThinningSettingsVm : BaseViewModel
	{
		public ArchiveThinningSettingsVm(IChannelArchiveThinningSettings channelArchiveSettings, DisabledFeaturesInfo disabledFeaturesInfo)
		{
			// Subscribed first so the validation triggered by the assignments below already
			// reaches MinDeepnessValidationResult.
			_minDeepnessValidator.ValidationStatusChanged += OnMinDeepnessValidationResultChanged;

			ChannelArchiveSettings = channelArchiveSettings;
			ArchiveThinningLayerSettingsEditorVm1 = new ArchiveThinningLayerSettingsEditorVm(channelArchiveSettings.Layer1Settings, 1);
			ArchiveThinningLayerSettingsEditorVm1.SettingsChanged += OnSettingsChanged;
			ArchiveThinningLayerSettingsEditorVm2 = new ArchiveThinningLayerSettingsEditorVm(channelArchiveSettings.Layer2Settings, 2);
			ArchiveThinningLayerSettingsEditorVm2.SettingsChanged += OnSettingsChanged;
			
			Layer1Enabled = channelArchiveSettings.IsLayer1Active;
			Layer2Enabled = channelArchiveSettings.IsLayer2Active;

			ArchiveMaxDeepnessInDays = channelArchiveSettings.ArchiveMaxDeepnessInDays;
			// Assigned after the layer flags so this setter's check of Layer1Enabled sees the
			// loaded value.
			ArchiveMinDeepnessInDays = channelArchiveSettings.ArchiveMinDeepnessInDays;

			// Attached after the initial LayerEnabled values have been pushed into the layer
			// editors by the Layer1Enabled and Layer2Enabled setters above.
			ArchiveThinningLayerSettingsEditorVm1.EnabledChanged += ArchiveThinningLayerSettingsEditorVm1OnEnabledChanged;
			ArchiveThinningLayerSettingsEditorVm2.EnabledChanged += ArchiveThinningLayerSettingsEditorVm2OnEnabledChanged;

			ThinningIsEnabled = !disabledFeaturesInfo.IsArchiveThinningDisabled();
		}

		public ArchiveThinningLayerSettingsEditorVm ArchiveThinningLayerSettingsEditorVm1
		{
			get { return NotifyPropertyGet(() => ArchiveThinningLayerSettingsEditorVm1); }
			set { NotifyPropertySet(() => ArchiveThinningLayerSettingsEditorVm1, value); }
		}

		public ArchiveThinningLayerSettingsEditorVm ArchiveThinningLayerSettingsEditorVm2
		{
			get { return NotifyPropertyGet(() => ArchiveThinningLayerSettingsEditorVm2); }
			set { NotifyPropertySet(() => ArchiveThinningLayerSettingsEditorVm2, value); }
		}

		public bool? Layer1Enabled
		{
			get { return NotifyPropertyGet(() => Layer1Enabled); }
			set
			{
				NotifyPropertySet(() => Layer1Enabled, value);
				ChannelArchiveSettings.IsLayer1Active = value;

				// False only while ArchiveThinningLayerSettingsEditorVm1OnEnabledChanged is
				// applying a change that came from the layer editor itself, so the value is not
				// written back to it.
				if (_needNotifyChildrenAboutLayer1EnabledChange)
				{
					ArchiveThinningLayerSettingsEditorVm1.LayerEnabled = value;
				}

				if (value == true)
				{
					// The result is not returned here; it arrives through ValidationStatusChanged
					// and lands in MinDeepnessValidationResult.
					_minDeepnessValidator.ResetValidationResult();
					_minDeepnessValidator.UpdateValidationObject(ArchiveMinDeepnessInDays);
				}
				else
				{
					// With layer 1 not enabled (false or null), the minimum depth is not checked,
					// so it is forced to Success and cannot block IsThinningSettingsCorrect.
					MinDeepnessValidationResult = new ValidationResult(ValidationStatus.Success, string.Empty);
				}
			}
		}

		public bool? Layer2Enabled
		{
			get { return NotifyPropertyGet(() => Layer2Enabled); }
			set 
			{
				NotifyPropertySet(() => Layer2Enabled, value);
				ChannelArchiveSettings.IsLayer2Active = value;
				// Unlike layer 1, this always pushes to the layer editor; the equality check in
				// ArchiveThinningLayerSettingsEditorVm2OnEnabledChanged keeps this from looping.
				ArchiveThinningLayerSettingsEditorVm2.LayerEnabled = value;
			}
		}

		public bool ThinningIsEnabled
		{
			get { return NotifyPropertyGet(() => ThinningIsEnabled); }
			set { NotifyPropertySet(() => ThinningIsEnabled, value); }
		}

		public double? ArchiveMinDeepnessInDays
		{
			get { return NotifyPropertyGet(() => ArchiveMinDeepnessInDays); }
			set
			{
				NotifyPropertySet(() => ArchiveMinDeepnessInDays, value);
				ChannelArchiveSettings.ArchiveMinDeepnessInDays = value;

				// Same rule as the Layer1Enabled setter: validate only when layer 1 is enabled,
				// otherwise report Success.
				if (Layer1Enabled == true)
				{
					_minDeepnessValidator.ResetValidationResult();
					_minDeepnessValidator.UpdateValidationObject(value);
				}
				else
				{
					MinDeepnessValidationResult = new ValidationResult(ValidationStatus.Success, string.Empty);
				}
			}
		}

		public double? ArchiveMaxDeepnessInDays
		{
			get { return NotifyPropertyGet(() => ArchiveMaxDeepnessInDays); }
			set
			{
				NotifyPropertySet(() => ArchiveMaxDeepnessInDays, value);
				ChannelArchiveSettings.ArchiveMaxDeepnessInDays = value;
			}
		}

		public ValidationResult MinDeepnessValidationResult
		{
			get { return NotifyPropertyGet(() => MinDeepnessValidationResult); }
			set { NotifyPropertySet(() => MinDeepnessValidationResult, value); }
		}

		public IChannelArchiveThinningSettings ChannelArchiveSettings { get; }

		/// <summary>
		/// True only when all five results are Success: the minimum depth, plus each layer's
		/// maximum depth and fps. The layer results are checked whether or not each layer is
		/// enabled.
		/// </summary>
		public bool IsThinningSettingsCorrect()
		{
			var layer1IsCorrect = ArchiveThinningLayerSettingsEditorVm1.MaxDeepnessValidationResult.Status == ValidationStatus.Success 
									&& ArchiveThinningLayerSettingsEditorVm1.FpsValidationResult.Status == ValidationStatus.Success;
			var layer2IsCorrect = ArchiveThinningLayerSettingsEditorVm2.MaxDeepnessValidationResult.Status == ValidationStatus.Success
									&& ArchiveThinningLayerSettingsEditorVm2.FpsValidationResult.Status == ValidationStatus.Success;

			return MinDeepnessValidationResult.Status == ValidationStatus.Success 
					&& layer1IsCorrect 
					&& layer2IsCorrect;
		}

		/// <summary>
		/// Writes the current enabled flags back into the settings whenever either layer editor
		/// reports a settings change.
		/// </summary>
		private void OnSettingsChanged()
		{
			ChannelArchiveSettings.IsLayer1Active = Layer1Enabled;
			ChannelArchiveSettings.IsLayer2Active = Layer2Enabled;
		}

		private void OnMinDeepnessValidationResultChanged(ValidationResult validationResult)
		{
			MinDeepnessValidationResult = validationResult;
		}

		private void ArchiveThinningLayerSettingsEditorVm1OnEnabledChanged()
		{
			// Only a switch-off in the layer editor propagates up; the editor turning on leaves
			// Layer1Enabled unchanged.
			if (ArchiveThinningLayerSettingsEditorVm1.LayerEnabled == false)
			{
				// Suppresses the push back to the layer editor during this assignment and restores
				// it afterwards.
				_needNotifyChildrenAboutLayer1EnabledChange = false;
				Layer1Enabled = false;
				_needNotifyChildrenAboutLayer1EnabledChange = true;
			}
		}

		private void ArchiveThinningLayerSettingsEditorVm2OnEnabledChanged()
		{
			var archiveThinningLayerSettingsEditorVmEnabled = ArchiveThinningLayerSettingsEditorVm2.LayerEnabled;
			// A null state from the layer editor is ignored and leaves Layer2Enabled as it is.
			if (!archiveThinningLayerSettingsEditorVmEnabled.HasValue)
			{
				return;
			}

			// The Layer2Enabled setter writes back to the layer editor, so assigning only on a
			// difference ends the round trip.
			if (Layer2Enabled != archiveThinningLayerSettingsEditorVmEnabled)
			{
				Layer2Enabled = archiveThinningLayerSettingsEditorVmEnabled;
			}
		}

		/// <summary>
		/// Validates the minimum depth; its results come back through
		/// OnMinDeepnessValidationResultChanged.
		/// </summary>
		private readonly PositiveDoubleValidator _minDeepnessValidator = new PositiveDoubleValidator();
		private bool _needNotifyChildrenAboutLayer1EnabledChange = true;
	}
}
