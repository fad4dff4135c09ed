namespace Gardalor.Archiving
{
    // Permissible comparison conditions among DB data.
    [System.Serializable]
    public enum ArchiveDbDataComparisonTypes
    {
        Bigger = 5,
        BiggerOrEqual = 4,
        Equal = 3,
        Like = 7,
        NotEqual = 6,
        Smaller = 1,
        SmallerOrEqual = 2,
        // The hour of the day of a time field: from this hour on, up to this hour (the heat-map report's hours).
        FromStarttime = 8,
        ToStarttime = 9
    }
}
