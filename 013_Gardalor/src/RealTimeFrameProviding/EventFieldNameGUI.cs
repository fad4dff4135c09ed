/*
 * Attribute for event fields that carries a display name string in Value. The localized subclass
 * sends an identifier through the same constructor and stores it in the same Value.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// At most one of these may be placed on a field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field,
        AllowMultiple = false,
        Inherited = true)]
    public class EventFieldNameGUI : Attribute
    {
        private string svalue;
        
        public string Value 
        {
            get 
            {
                return svalue; 
            }
            set
            {
                svalue = value;
            } 
        }

        public EventFieldNameGUI(string name)
        {
            svalue = name;
        }
    }

    /// <summary>
    /// Класс атрибута типа свойства события для реализации локализованного
    /// имени события пользовательского окружения.
    /// </summary>
    public class EventFieldLocalizedNameGUI : EventFieldNameGUI
    {
        /// <summary>
        /// Stores the id unchanged in Value, so a reader can tell a name from an id only by the
        /// attribute's type.
        /// </summary>
        public EventFieldLocalizedNameGUI(string id) : base(id) { }
    }
}
