namespace GUISDK.Validators
{
    /// <summary>The outcome of one validation: a status and the message shown with it.</summary>
    public class ValidationResult
    {
        /// <summary>A result with nothing to report.</summary>
        public static readonly ValidationResult Empty = new ValidationResult(ValidationStatus.None, string.Empty);

        public ValidationResult(ValidationStatus status, string errorMessage)
        {
            Status = status;
            ErrorMessage = errorMessage ?? string.Empty;
        }

        public ValidationStatus Status { get; }

        public string ErrorMessage { get; }

        /// <summary>Two results say the same thing when status and message agree.</summary>
        public bool IsSameAs(ValidationResult other)
        {
            return other != null && other.Status == Status && other.ErrorMessage == ErrorMessage;
        }
    }
}
