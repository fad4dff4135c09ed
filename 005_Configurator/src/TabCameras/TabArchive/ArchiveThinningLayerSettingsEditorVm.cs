/*
 * Edits a single archive thinning layer. Each property setter writes straight through to the
 * wrapped IArchiveLayerThinningSettings, re-runs the matching PositiveDoubleValidator, and raises
 * SettingsChanged or EnabledChanged. Depth and fps are validated only while LayerEnabled is true;
 * otherwise both results are forced to Success with an empty message. The constructor assigns the
 * loaded values through the setters, so they are written back and validated during construction.
 */
using System;
using Gardalor.Config;
using Configurator.SettingsValidator;
using GUISDK;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabCameras.TabArchive
{
    class ArchiveThinningLayerSettingsEditorVm : BaseViewModel
    {
        private readonly IArchiveLayerThinningSettings _layerThinningSettings;

        private readonly PositiveDoubleValidator _maxDeepnessValidator = new PositiveDoubleValidator();
        private readonly PositiveDoubleValidator _fpsValidator = new PositiveDoubleValidator();
        public ArchiveThinningLayerSettingsEditorVm(IArchiveLayerThinningSettings layerThinningSettings,
            int numberThinning)
        {
            // The handlers must be attached before the property assignments below, because those
            // setters trigger validation.
            _maxDeepnessValidator.ValidationStatusChanged += OnMaxDeepnessValidationStatusChanged;
            _fpsValidator.ValidationStatusChanged += OnFpsValidationStatusChanged;
            _layerThinningSettings = layerThinningSettings;
            NumberThinning = numberThinning;
            // LayerEnabled is assigned first, so its setter validates depth and fps before those
            // are loaded. The next two assignments validate each again with the loaded values.
            // Events raised here have no subscribers yet.
            LayerEnabled = layerThinningSettings.LayerEnabled;
            MaxDeepnessInDays = layerThinningSettings.NullableMaxDeepnessInDays;
            RequiredFps = layerThinningSettings.NullableRequiredFps;
        }

        private void OnMaxDeepnessValidationStatusChanged(ValidationResult validationResult)
        {
            MaxDeepnessValidationResult = validationResult;
        }

        private void OnFpsValidationStatusChanged(ValidationResult validationResult)
        {
            FpsValidationResult = validationResult;
        }

        public event Action SettingsChanged;
        public event Action EnabledChanged;

        public int NumberThinning { get; }

        public bool? LayerEnabled
        {
            get => NotifyPropertyGet(() => LayerEnabled);
            // The settings object is updated and EnabledChanged is raised before validation runs.
            // The validators then read LayerEnabled from this view model, which NotifyPropertySet
            // has just set.
            set
            {
                NotifyPropertySet(() => LayerEnabled, value);
                _layerThinningSettings.LayerEnabled = value;
                EnabledChanged?.Invoke();
                UpdateMaxDeepnessValidator();
                UpdateFpsValidator();
            }
        }

        public double? MaxDeepnessInDays
        {
            get => NotifyPropertyGet(() => MaxDeepnessInDays);
            set
            {
                // Unlike the LayerEnabled setter, validation runs before SettingsChanged here, so
                // a result reported synchronously is already stored when subscribers react.
                NotifyPropertySet(() => MaxDeepnessInDays, value);
                _layerThinningSettings.NullableMaxDeepnessInDays = value;
                UpdateMaxDeepnessValidator();
                SettingsChanged?.Invoke();
            }
        }

        public double? RequiredFps
        {
            get => NotifyPropertyGet(() => RequiredFps);
            set
            {
                NotifyPropertySet(() => RequiredFps, value);
                _layerThinningSettings.NullableRequiredFps = value;

                UpdateFpsValidator();

                SettingsChanged?.Invoke();
            }
        }

        public ValidationResult MaxDeepnessValidationResult
        {
            get => NotifyPropertyGet(() => MaxDeepnessValidationResult);
            set => NotifyPropertySet(() => MaxDeepnessValidationResult, value);
        }

        public ValidationResult FpsValidationResult
        {
            get => NotifyPropertyGet(() => FpsValidationResult);
            set => NotifyPropertySet(() => FpsValidationResult, value);
        }

        public int? Example
        {
            get => NotifyPropertyGet(() => Example);
            set => NotifyPropertySet(() => Example, value);
        }

        private void UpdateMaxDeepnessValidator()
        {
            // Only an explicit true counts as enabled; false and null both skip validation.
            // Example: LayerEnabled null with MaxDeepnessInDays -1 still yields Success.
            if (LayerEnabled == true)
            {
                _maxDeepnessValidator.ResetValidationResult();
                _maxDeepnessValidator.UpdateValidationObject(MaxDeepnessInDays);
            }
            else
            {
                MaxDeepnessValidationResult = new ValidationResult(ValidationStatus.Success, string.Empty);
            }
        }

        private void UpdateFpsValidator()
        {
            // Uses the same enabled rule as depth, so disabling a layer clears both errors
            // together.
            if (LayerEnabled == true)
            {
                _fpsValidator.ResetValidationResult();
                _fpsValidator.UpdateValidationObject(RequiredFps);
            }
            else
            {
                FpsValidationResult = new ValidationResult(ValidationStatus.Success, string.Empty);
            }
        }
    }
}
