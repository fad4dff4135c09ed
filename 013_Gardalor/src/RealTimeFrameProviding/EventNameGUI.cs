/*
 * Attribute for event classes that carries a display name in Value, and derived event classes
 * inherit it. The localized subclass stores an identifier in the same Value.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [AttributeUsage(AttributeTargets.Class,
        AllowMultiple = false,
        Inherited = true)]
    public class EventNameGUI : Attribute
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

        public EventNameGUI(string name)
        {
            // Assigns through the Value setter, whereas EventFieldNameGUI writes the field
            // directly; both store the string as given.
            Value = name;
        }
    }

    /// <summary>
    /// Класс атрибута типа события для реализации локализованного
    /// имени события пользовательского окружения.
    /// </summary>
    public class EventLocalizedNameGUI : EventNameGUI
    {
        public EventLocalizedNameGUI(string id) : base(id) {}
    }
}
