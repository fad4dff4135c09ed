using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Names the archive database for an event type; per its own comment, event types without it
    /// are not archived.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,
        AllowMultiple = false,
        Inherited = true)]
    public class EventDatabaseName : Attribute
    {
        /// <summary>
        /// Класс атрибута типа события для определения базы данных для архивирования
        /// события. Если база данных не определена события этого 
        /// типа не архивируются.
        /// </summary>
        private string name;
        public string Name 
        {
            get 
            { 
                return name; 
            }
            set 
            { 
                name = value;
            } 
        }

        public EventDatabaseName(string name)
        {
            this.name = name;
        }
    }
}
