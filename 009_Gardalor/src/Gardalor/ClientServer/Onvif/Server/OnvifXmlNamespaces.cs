namespace Gardalor.ClientServer.Onvif
{
	/// <summary>XML namespaces of the ONVIF and WS-* schemas that the service contracts and data contracts name.</summary>
	internal static class OnvifXmlNamespaces
	{
		public const string Schema = "http://www.onvif.org/ver10/schema";
		public const string Device = "http://www.onvif.org/ver10/device/wsdl";
		public const string Media = "http://www.onvif.org/ver10/media/wsdl";
		public const string Events = "http://www.onvif.org/ver10/events/wsdl";
		public const string AnalyticsDevice = "http://www.onvif.org/ver10/analyticsdevice/wsdl";
		public const string Analytics = "http://www.onvif.org/ver20/analytics/wsdl";
		public const string Receiver = "http://www.onvif.org/ver10/receiver/wsdl";
		public const string BaseNotification = "http://docs.oasis-open.org/wsn/b-2";
		public const string ResourceFramework = "http://docs.oasis-open.org/wsrf/r-2";
		public const string Addressing = "http://www.w3.org/2005/08/addressing";
	}
}
