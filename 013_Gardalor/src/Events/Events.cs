namespace Gardalor.Events
{
    /// <summary>
    /// How event text is styled.
    /// </summary>
    public enum TextType
    {
        Common = 0,
        Color = 1,
        Bold = 2
    }

    /// <summary>
    /// Add to field of LogUtilized class. (CodeFieldInfo)LogUtilized.CompetenceSystem
    /// </summary>
    public enum SubSystemTypes
    {
        Core = 0,
        Archiving = 1,
        Empty = 2,
    }
}
