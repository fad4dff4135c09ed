using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;


namespace Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement
{
	[Serializable]
	[GeneratedCode("svcutil", "4.6.1055.0")]
	[XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
	public enum Duplex
	{
		Full,
		Half
	}
}
