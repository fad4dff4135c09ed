namespace HardHatDetection.Client
{
    /// <summary>
    /// What the hard-hat overlay of a video view shows: the boxes of people without a hard hat (on by default).
    /// </summary>
    public class VisualizerParams
    {
        public bool ShowObjRects { get; set; } = true;
    }
}
