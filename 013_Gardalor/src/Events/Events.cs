namespace Gardalor.Events
{
    /// <summary>
    /// How event text is styled.
    /// </summary>
    public enum TextType
    {
        Common = 0,
        Color = 1,
        Bold = 2,
        /// <summary>Plain text (Common, under the name the reports' help texts use).</summary>
        Text = Common,
        /// <summary>A value that the user chose (a date, the days, a time), shown as a link.</summary>
        Link = 3,
        /// <summary>The end of a line of the text.</summary>
        Line = 4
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
