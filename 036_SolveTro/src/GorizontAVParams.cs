namespace SolveTro
{
    /// <summary>
    /// Numeric values are fixed by hand, so their numbers must stay the same if the order changes.
    /// </summary>
    public enum VideoStreamFormats
    {
        NotSelected = 0,        // формат не выбран
        MJPEG = 1,              // формат MJPEG
        MPEG4_Part2 = 2,        // MPEG4 part 2
        H264 = 3                // MPEG4 part 10
    }

    /// <summary>
    /// These are mode codes: 180 degrees is 3, not a count of quarter turns.
    /// </summary>
    public enum RotationModes
    {
        None = 0,                   // nothing to do
        By90ClockwiseDegree = 1,    // rotate ClockWise (right)
        By90AntiClockwiseDegree = 2,    // rotate AntiCW (left)
        By180Degree = 3             // rotate CW twice
    }

    /// <summary>
    /// These numbers match the text sent in the streamtype attribute.
    /// </summary>
    public enum StreamTypes
    {
        Main = 0,           // Главный поток, если он настроен
        Alternative = 1     // Альтернативный поток, если он настроен
    }
}
