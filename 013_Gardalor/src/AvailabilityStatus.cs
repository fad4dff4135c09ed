namespace Gardalor.Common
{
    /// <summary>Whether a server can be reached and serves its requests.</summary>
    public enum AvailabilityStatus
    {
        Unavailable,
        Available,
    }
}
