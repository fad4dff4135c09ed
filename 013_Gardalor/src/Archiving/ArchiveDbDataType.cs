namespace Gardalor.Archiving
{
    /// <summary>The kind of value an event's field holds, as the events' archive stores it and the scenarios compare it.</summary>
    public enum ArchiveDbDataType
    {
        Int,
        Long,
        BigInt,
        Double,
        Decimal,
        Bool,
        Char,
        NChar,
        String,
        NVarChar,
        DateTime,
        DateAndTime,
        ByteArray,
        Image,
        Guid,
        /// <summary>The id of one of an analyst's zones on the channel.</summary>
        VideoAnalystZone,
        /// <summary>The objects an analyst found.</summary>
        VideoAnalystObjectsList
    }
}
