namespace Gardalor.ScheduledReports
{
    /// <summary>
    /// The HTML colours that the scheduled report tables are drawn in.
    /// </summary>
    public static class ReportColors
    {
        /// <summary>Background of the header row (its text is white).</summary>
        public static string TableHeader() => "#3A5F8A";

        /// <summary>Outer border of the table.</summary>
        public static string TableBorder() => "#3A5F8A";

        /// <summary>Border of each cell.</summary>
        public static string TableBorderLine() => "#B4B4B4";

        public static string ColorCellWhiteOne() => "#FFFFFF";

        /// <summary>Background of every other row.</summary>
        public static string ColorCellGrayOne() => "#F0F0F0";
    }
}
