/*
 * Base for request commands: each one serializes as a Command root with Name as an attribute, set
 * through the protected constructor or by the serializer.
 */
using System.Xml.Serialization;

namespace ActivationServer.Domain.Xml.Entities.Requests
{
    [XmlRoot("Command")]
    public abstract class Request
    {
        protected Request()
        { }

        protected Request(string name)
        {
            Name = name;
        }

        [XmlAttribute]
		public string Name { get; set; }
    }
}
