namespace GUISDK
{
    /// <summary>
    /// How a validated value stands, from not checked to wrong. Ok, Success and Valid are one
    /// status under the names that the callers use.
    /// </summary>
    public enum ValidationStatus
    {
        None = 0,
        Ok = 1,
        Success = Ok,
        Valid = Ok,
        Information = 2,
        Attention = 3,
        Warning = 4,
        Error = 5
    }
}
