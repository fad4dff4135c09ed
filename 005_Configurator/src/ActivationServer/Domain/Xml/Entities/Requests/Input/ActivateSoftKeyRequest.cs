/*
 * Command request that carries an activation code Guid and the c2v content as text in a c2v
 * element.
 */
using System;
using System.Xml.Serialization;

namespace ActivationServer.Domain.Xml.Entities.Requests.Input
{
    [XmlRoot("Command")]
    public class ActivateSoftKeyRequest : Request
    {
        public Guid ActivationCode { get; set; }

        [XmlElement("c2v")]
        public string C2V { get; set; }
	}
}
