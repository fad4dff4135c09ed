using System;


namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Chooses the archive database engine; per its own comment, Firebird is used when the
    /// attribute is absent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,
        AllowMultiple = false,
        Inherited = true)]
    public class EventDatabase : Attribute
    {
        /// <summary>
        /// Класс атрибута для указания типа базы данных архива событий.
        /// При отсутствии этого атрибута используется Firebird.
        /// </summary>
        EventArchiveDatabase database;

        public EventArchiveDatabase Database 
        {
            get
            {
                return this.database;
            }
            set 
            {
                database = value;
            }
        }

        /// <summary>
        /// Sets the engine for this event type.
        /// </summary>
        public EventDatabase(EventArchiveDatabase db)
        {
            database = db;
        }
    }
}
