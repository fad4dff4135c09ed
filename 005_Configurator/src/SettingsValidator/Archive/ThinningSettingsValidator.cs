/*
 * Checks archive thinning settings only when editing a group of channels; a single channel always
 * gets an empty result. A group gets a Warning when an active layer is not fully set. Otherwise it
 * gets an Attention hint with the number of channels where thinning is active, unless thinning is
 * off and no deepness is set.
 */
using System;
using Configurator.TabCameras;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Validators;

namespace Configurator.SettingsValidator.Archive
{
	internal class ThinningSettingsValidator : Validator
	{
		private readonly IChannelArchiveThinningSettings _channelArchiveSettings;
		private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

		public ThinningSettingsValidator(IChannelArchiveThinningSettings channelArchiveSettings, BasicCameraSettingsVm basicCameraSettingsVm)
		{
			_channelArchiveSettings = channelArchiveSettings;
			_basicCameraSettingsVm = basicCameraSettingsVm;
		}

		protected override ValidationResult GetValidationResult()
		{
			if (!_basicCameraSettingsVm.IsGroupSettings)
			{
				return GetEmptyValidationResult();
			}

			// Layer 1 counts as off when it is false or null. A null deepness and one within 0.01
			// of -1 both count as unset; for example, min -1 with max null gives an empty result,
			// while min 7 gives the hint.
			if (_channelArchiveSettings.IsLayer1Active != true)
			{
				if ((_channelArchiveSettings.ArchiveMinDeepnessInDays == null ||
					 Math.Abs(_channelArchiveSettings.ArchiveMinDeepnessInDays.Value - (-1)) < 0.01) &&
					(_channelArchiveSettings.ArchiveMaxDeepnessInDays == null ||
					 Math.Abs(_channelArchiveSettings.ArchiveMaxDeepnessInDays.Value - (-1)) < 0.01))
				{
					// если thinning выключен, то Layer1Settings и Layer2Settings будут null, но в коде проверора стоит проверка тольео на null
					//  поэтому сделал именно так
					return GetEmptyValidationResult();
				}

				return GetSuggestionForGroupSettings();
			}

			var layer1Settings = _channelArchiveSettings.Layer1Settings;

			// With layer 1 on, its maximum deepness, its required fps, and a minimum deepness
			// other than -1 must all be set.
			if (layer1Settings == null ||
			    layer1Settings.NullableMaxDeepnessInDays == null ||
			    layer1Settings.NullableRequiredFps == null ||
			    (_channelArchiveSettings.ArchiveMinDeepnessInDays == null ||
			     _channelArchiveSettings.ArchiveMinDeepnessInDays == -1))
			{
				return new ValidationResult(ValidationStatus.Warning, Localization.Strings.Configurator.ChannelsGroupEditor.ThinningSettingsAreIncorrect);
			}

			if (_channelArchiveSettings.IsLayer2Active != true)
			{
				return GetSuggestionForGroupSettings();
			}

			var layer2Settings = _channelArchiveSettings.Layer2Settings;

			// With layer 2 also on, its own maximum deepness and required fps must be set too.
			if (layer2Settings == null ||
			    layer2Settings.NullableMaxDeepnessInDays == null ||
			    layer2Settings.NullableRequiredFps == null ||
			    _channelArchiveSettings.ArchiveMinDeepnessInDays == null)
			{
				{
					return new ValidationResult(ValidationStatus.Warning, Localization.Strings.Configurator.ChannelsGroupEditor.ThinningSettingsAreIncorrect);
				}
			}

			return GetSuggestionForGroupSettings();
		}

		/// <summary>
		/// The Attention text is formatted with the number of channels where thinning is active.
		/// </summary>
		private ValidationResult GetSuggestionForGroupSettings()
		{
			int count = _channelArchiveSettings.GetCountOfChannelsWithArchiveThinningIsActive();

			return new ValidationResult(ValidationStatus.Attention,
				string.Format(Localization.Strings.Configurator.ChannelsGroupEditor.ArchiveTimeSettingsForNChannels, count));
		}
	}
}
