namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Перечисление типов баз данных для архива событий.
    /// </summary>
    public enum EventArchiveDatabase
    {
        /// <summary>
        /// Firebird is the first value, 0, and so is the default.
        /// </summary>
        Firebird,
        SQLite
    }
}
