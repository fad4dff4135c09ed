namespace SmokeFireDetectorLogic
{
    /// <summary>
    /// What the client's smoke and fire overlays of one video view show; the two overlays share one object.
    /// </summary>
    public class VisualiserParams
    {
        public bool IsShowSmokeEvents { get; set; }

        public bool IsShowFireEvents { get; set; }

        /// <summary>Both kinds of events shown.</summary>
        public static VisualiserParams Create()
        {
            return new VisualiserParams { IsShowSmokeEvents = true, IsShowFireEvents = true };
        }
    }
}
