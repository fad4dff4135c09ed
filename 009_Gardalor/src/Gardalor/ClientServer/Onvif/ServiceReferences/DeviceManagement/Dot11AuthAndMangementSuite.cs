using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;


namespace Gardalor.ClientServer.Onvif.ServiceReferences.DeviceManagement
{
	// ReSharper disable once InconsistentNaming
	[Serializable]
	[GeneratedCode("svcutil", "4.6.1055.0")]
	[XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
	public enum Dot11AuthAndMangementSuite
	{
		None,
		Dot1X,
		PSK,

		Extended
	}
}
