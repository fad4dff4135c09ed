/*
 * Holds a licence body string that XmlSerializer reads and writes as a Lic element.
 */
using System.Xml.Serialization;

namespace ActivationServer.Domain.Xml.Entities
{
    public class Licence
    {
        [XmlElement("Lic")]
        public string Body { get; set; }

        public Licence(){}
        public Licence(string body)
        {
            Body = body;
        }
    }
}
