/*
 * Adds one reference-type payload, TSpecialInfo, to the ServerResponse XML under a SpecialInfo
 * element.
 */
using System.Xml.Serialization;

namespace ActivationServer.Domain.Xml.Entities
{
	[XmlRoot("ServerResponse")]
	public class SpecialServerResponse<TSpecialInfo> : ServerResponse
		where TSpecialInfo : class
    {
	    public TSpecialInfo SpecialInfo { get; set; }
    }
}
