/*
 * Holds three validators for a channel's stream settings and republishes each one's latest result
 * as a bindable property. Callers pass new input through the Update methods. Whenever a validator
 * raises ValidationStatusChanged, its handler stores the result in the matching property, which
 * notifies the view. Each format update wraps the chosen format in a new EnabledFeatureSettings,
 * which combines an enabled flag, the camera settings and a multi-channel format validator.
 */
using Gardalor.Config;
using GUISDK.Validators;
using Configurator.SettingsValidator.Connection;
using System.Windows;
using GUISDK.Helpers;
using Configurator.SettingsValidator;


namespace Configurator.TabCameras.TabConnection
{
  internal class StreamSettingsValidationVm : BaseViewModel
  {
    private readonly AltStreamSettingsValidator _altStreamSettingsValidator;
    /// <summary>
    /// Two instances of the same validator type, one per stream; they differ only in the input the
    /// update methods pass to them.
    /// </summary>
    private readonly ApplyingChannelsCountValidator _altStreamFormatValidator;
    private readonly ApplyingChannelsCountValidator _mainStreamFormatValidator;
    private readonly IChannelConnectionSettings _channelConnectionSettings;
    private readonly BasicCameraSettingsVm _basicCameraSettingsVm;


    public StreamSettingsValidationVm(IDeviceInfoProvider deviceInfoProvider, IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm)
    {
      _channelConnectionSettings = channelConnectionSettings;
      _basicCameraSettingsVm = basicCameraSettingsVm;
      _altStreamSettingsValidator = new AltStreamSettingsValidator(deviceInfoProvider, channelConnectionSettings, _basicCameraSettingsVm);
      // Handlers are attached once here; the result properties change only through them.
      _altStreamSettingsValidator.ValidationStatusChanged += AltStreamIsActiveOnValidationStatusChanged;
      _mainStreamFormatValidator = new ApplyingChannelsCountValidator();
      _mainStreamFormatValidator.ValidationStatusChanged += MainStreamFormatValidatorOnValidationStatusChanged;
      _altStreamFormatValidator = new ApplyingChannelsCountValidator();
      _altStreamFormatValidator.ValidationStatusChanged += AltStreamFormatValidatorOnValidationStatusChanged;

    }


    /// <summary>
    /// The private setter means only validator events update this value.
    /// </summary>
    public ValidationResult AltStreamValidationResult
    {
      get { return NotifyPropertyGet(() => AltStreamValidationResult); }
      private set { NotifyPropertySet(() => AltStreamValidationResult, value); }
    }


    public ValidationResult MainStreamFormatValidationResult
    {
      get { return NotifyPropertyGet(() => MainStreamFormatValidationResult); }
      private set { NotifyPropertySet(() => MainStreamFormatValidationResult, value); }
    }


    public ValidationResult AltStreamFormatValidationResult
    {
      get { return NotifyPropertyGet(() => AltStreamFormatValidationResult); }
      private set { NotifyPropertySet(() => AltStreamFormatValidationResult, value); }
    }


    /// <summary>
    /// A NotSelected format gives a null enabled flag, and any other format gives true. The main
    /// stream uses false for NotSelected instead of null.
    /// </summary>
    public void UpdateAltStreamFormatValidator(VideoStreamFormats selectedStreamAltFormat)
    {
      var multiFormatVal = new StreamAltFormatMultiChannelValidator(_channelConnectionSettings, selectedStreamAltFormat);
      var enabledFeatureStreamSettings = new EnabledFeatureSettings
      (
      (selectedStreamAltFormat == VideoStreamFormats.NotSelected)
      ? new bool?()
      : true,
      _basicCameraSettingsVm,
      multiFormatVal
      );
      _altStreamFormatValidator.UpdateValidationObject(enabledFeatureStreamSettings);
    }


    public void UpdateMainStreamFormatValidator(VideoStreamFormats selectedStreamMainFormat)
    {
      var multiFormatVal = new StreamMainFormatMultiChannelValidator(_channelConnectionSettings, selectedStreamMainFormat);
      // A NotSelected format gives false, and any other format gives true.
      var enabledFeatureStreamSettings = new EnabledFeatureSettings(selectedStreamMainFormat != VideoStreamFormats.NotSelected, _basicCameraSettingsVm, multiFormatVal);
      _mainStreamFormatValidator.UpdateValidationObject(enabledFeatureStreamSettings);
    }


    /// <summary>
    /// A null value is passed to the validator unchanged.
    /// </summary>
    public void UpdateAltStreamSettingsValidator(bool? useAltStream)
    {
      _altStreamSettingsValidator.UpdateValidationObject(useAltStream);
    }


    private void AltStreamFormatValidatorOnValidationStatusChanged(ValidationResult validationResult)
    {
      AltStreamFormatValidationResult = validationResult;
    }


    private void MainStreamFormatValidatorOnValidationStatusChanged(ValidationResult validationResult)
    {
      MainStreamFormatValidationResult = validationResult;
    }


    private void AltStreamIsActiveOnValidationStatusChanged(ValidationResult validationResult)
    {
      AltStreamValidationResult = validationResult;
    }
  }
}
