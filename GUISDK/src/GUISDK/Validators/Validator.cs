using System;

namespace GUISDK.Validators
{
    /// <summary>
    /// Checks something each time it is told that it changed, and tells its listeners when the
    /// outcome differs from the last one it reported.
    /// </summary>
    public abstract class Validator
    {
        /// <summary>Raised with the new result whenever the outcome changes.</summary>
        public event Action<ValidationResult> ValidationStatusChanged;

        /// <summary>The last result reported; null until the first check, or after a reset.</summary>
        protected ValidationResult PreviousResult { get; set; }

        /// <summary>Checks again and reports the result if it differs from the previous one.</summary>
        public void UpdateValidationObject()
        {
            var result = GetValidationResult() ?? ValidationResult.Empty;
            if (result.IsSameAs(PreviousResult))
                return;
            PreviousResult = result;
            ValidationStatusChanged?.Invoke(result);
        }

        protected abstract ValidationResult GetValidationResult();

        /// <summary>The result that reports nothing.</summary>
        protected ValidationResult GetEmptyValidationResult()
        {
            return ValidationResult.Empty;
        }
    }
}
