/*
 * Pairs a key type with its events, serialized as a KeyHistory root whose History element holds
 * one Event child per array entry.
 */
using System.Xml.Serialization;
using ActivationServer.Domain.Xml.Entities.Events;

namespace ActivationServer.Domain.Xml.Entities
{
    [XmlRoot("KeyHistory")]
    public class KeyHistory
    {
        public KeyType KeyType { get; set; }

        [XmlArray("History")]
        [XmlArrayItem("Event")]
        public Event[] History { get; set; }

	    /// <summary>
	    /// XmlSerializer needs this parameterless constructor to build the object before it fills
	    /// the properties.
	    /// </summary>
	    public KeyHistory(){}

		public KeyHistory(KeyType keyType, Event[] events)
        {
            this.KeyType = keyType;
            this.History = events;
        }
    }
}
