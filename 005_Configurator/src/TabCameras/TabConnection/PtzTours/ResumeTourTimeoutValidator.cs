/*
 * Validates a nullable resume timeout: any value passes, including zero or a negative one, and
 * only a missing value gives an error.
 */
using GUISDK;
using GUISDK.Validators;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    /// <summary>
    /// Валидатор для времени возобновления обхода
    /// </summary>
    class ResumeTourTimeoutValidator : ObjectValidator<int?>
    {
        private readonly int _defaultTimeout;

        public ResumeTourTimeoutValidator(int defaultTimeout)
        {
            _defaultTimeout = defaultTimeout;
        }

        /// <summary>
        /// Получить результат валидации
        /// </summary>
        /// <returns>Результат валидации</returns>
        protected override ValidationResult GetValidationResult()
        {
            if (ObjectToValidate != null)
            {
                return ValidationResult.Empty;
            }

            // The default timeout passed to the constructor is formatted into the localized
            // not-specified message; PtzTourVm passes 30.
            var movingForwardErrorMessage = string.Format(Localization.Strings.Configurator.ToursControl.ValueIsNotSpecified, _defaultTimeout);
            var validationResult = new ValidationResult(ValidationStatus.Error, movingForwardErrorMessage);
            return validationResult;
        }
    }
}
