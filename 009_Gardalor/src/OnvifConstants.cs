/*
 * Shared literals for the ONVIF server: the login name checked by OnvifAuthorizator, the URL path
 * of each ONVIF service, placeholder address and duration values, and the two SOAP 1.2 message
 * versions that services are hosted with.
 */
using System;
using System.ServiceModel.Channels;

internal static class OnvifConstants
{
    public const string UnspecifiedAddress = "0.0.0.0";
    /// <summary>
    /// An xs:duration of zero length.
    /// </summary>
    public const string ZeroDuration = "PT0S";
    public const string ServerName = "ONVIF Server";
    public const string OnvifUserName = "onvif";
    public const string DeviceServicePath = "/onvif/device_service";
    public const string MediaServicePath = "/onvif/media";
    public const string EventsServicePath = "/onvif/events";
    public const string AnalyticsDeviceServicePath = "/onvif/analytics_device";
    public const string AnalyticsServicePath = "/onvif/analytics";
    public const string ReceiverServicePath = "/onvif/receiver";

    public static readonly MessageVersion Soap12WsAddressing10Version =
        MessageVersion.Soap12WSAddressing10;

    /// <summary>
    /// SOAP 1.2 without WS-Addressing; OnvifServiceHostFactory turns on the no-addressing mode of
    /// OnvifEndpointBehavior for this version.
    /// </summary>
    public static readonly MessageVersion Soap12Version =
        MessageVersion.Soap12;

    public static readonly Guid OnvifServiceId =
        Guid.Parse("E182CD58-7B7B-49B9-BD97-88B2CE1F4D1F");
}
