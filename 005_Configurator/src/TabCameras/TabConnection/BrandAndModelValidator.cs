/*
 * Gathers three validation results, for a camera's brand, model and device type, and raises one
 * change event whenever any of them updates. Callers push the current selections in through the
 * Update methods. Each validator reports back through its status event, which stores the matching
 * result property and then fires ValidationResultChanged, so a listener can re-read
 * GetValidationResults. Dispose detaches the handlers from the three validators this instance
 * creates and owns.
 */
using System;
using System.Collections.Generic;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.SettingsValidator.Connection;
using GUISDK.Helpers;
using GUISDK.Validators;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabCameras.TabConnection
{
    class BrandAndModelValidator : BaseViewModel, IDisposable, IValidationResultProvider
    {
        public event Action ValidationResultChanged;

        private readonly StringValidator _brandValidator;
        private readonly StringValidator _modelValidator;
        private readonly DeviceTypeValidator _typeValidator;

        /// <summary>
        /// Subscriptions are made here, and the result properties are written only by the status
        /// handlers. A result therefore holds nothing from its validator until that validator first
        /// reports.
        /// </summary>
        public BrandAndModelValidator()
        {
            _modelValidator = new StringValidator(Strings.Configurator.ChannelSettingsEditor.ModelNotSelected);
            _modelValidator.ValidationStatusChanged += OnModelValidationStatusChanged;

            _typeValidator = new DeviceTypeValidator();
            _typeValidator.ValidationStatusChanged += OnTypeValidationStatusChanged;

            _brandValidator = new StringValidator(Strings.Configurator.ChannelSettingsEditor.BrandNotSelected);
            _brandValidator.ValidationStatusChanged += OnBrandValidationStatusChanged;
        }

        public ValidationResult BrandValidationResult
        {
            get => NotifyPropertyGet(() => BrandValidationResult);
            set => NotifyPropertySet(() => BrandValidationResult, value);
        }

        public ValidationResult ModelValidationResult
        {
            get => NotifyPropertyGet(() => ModelValidationResult);
            set => NotifyPropertySet(() => ModelValidationResult, value);
        }

        public ValidationResult TypeValidationResult
        {
            get => NotifyPropertyGet(() => TypeValidationResult);
            set => NotifyPropertySet(() => TypeValidationResult, value);
        }

        /// <summary>
        /// The list order is model, brand, then type, which is not the order used in the
        /// constructor. Keep it in mind if a consumer indexes into the list.
        /// </summary>
        public List<ValidationResult> GetValidationResults()
        {
            return new List<ValidationResult>() { ModelValidationResult, BrandValidationResult, TypeValidationResult };
        }

        /// <summary>
        /// This only passes the value on. Any new result arrives later through
        /// OnBrandValidationStatusChanged, not from this call.
        /// </summary>
        public void UpdateBrandValidationObject(string updatedObject)
        {
            _brandValidator.UpdateValidationObject(updatedObject);
        }

        public void UpdateModelValidationObject(string updatedObject)
        {
            _modelValidator.UpdateValidationObject(updatedObject);
        }

        public void UpdateTypeValidationObject(ComboboxDeviceItem updatedObject)
        {
            _typeValidator.UpdateValidationObject(updatedObject);
        }

        /// <summary>
        /// Only the validator subscriptions are removed. Listeners of ValidationResultChanged stay
        /// attached, unlike in MainChannelSettingsValidationVm.Dispose.
        /// </summary>
        public void Dispose()
        {
            _typeValidator.ValidationStatusChanged -= OnTypeValidationStatusChanged;
            _brandValidator.ValidationStatusChanged -= OnBrandValidationStatusChanged;
            _modelValidator.ValidationStatusChanged -= OnModelValidationStatusChanged;
        }

        /// <summary>
        /// Each handler stores its result before raising the event, so a listener that calls
        /// GetValidationResults sees the new value.
        /// </summary>
        private void OnBrandValidationStatusChanged(ValidationResult result)
        {
            BrandValidationResult = result;
            ValidationResultChanged?.Invoke();
        }

        private void OnModelValidationStatusChanged(ValidationResult result)
        {
            ModelValidationResult = result;
            ValidationResultChanged?.Invoke();
        }

        private void OnTypeValidationStatusChanged(ValidationResult result)
        {
            TypeValidationResult = result;
            ValidationResultChanged?.Invoke();
        }
    }
}
