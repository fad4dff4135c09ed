namespace GUISDK.Validators
{
    /// <summary>A validator of one value, which the caller hands in each time it changes.</summary>
    public abstract class ObjectValidator<T> : Validator
    {
        /// <summary>The value last handed in.</summary>
        protected T ObjectToValidate { get; set; }

        public void UpdateValidationObject(T objectToValidate)
        {
            ObjectToValidate = objectToValidate;
            UpdateValidationObject();
        }
    }
}
