/*
 * Builds WCF ServiceHosts for ONVIF services around an existing service object. Both public
 * builders create a single-instance host, add endpoints whose binding is text encoding over HTTP
 * or HTTPS chosen by each URI's scheme, and attach an OnvifEndpointBehavior that carries a
 * UsernameValidator for the given user name. CreateHost serves one contract on two URIs and allows
 * concurrent calls; CreateServiceHost serves it on one URI and handles calls one at a time.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

internal class OnvifServiceHostFactory
{
    /// <summary>
    /// Hosts a service contract <paramref name="sc"/> in a service implementation <paramref name="si"/>
    /// using username token over <paramref name="ov"/> message version, having endpoints with <paramref name="httpPath"/>
    /// and <paramref name="httpsPath"/>.
    /// </summary>
    public static ServiceHost CreateHost(object si, Type sc, string httpPath, string httpsPath,
        string wsSecurityUsername, MessageVersion ov)
    {
        // true selects ConcurrencyMode.Multiple, so the one implementation object can get calls
        // from several threads at once.
        ServiceHost sh = CreateBaseServiceHost(si, true);

        var httpUri = new Uri(httpPath);
        var httpsUri = new Uri(httpsPath);

        var httpSe = AddEndpoint(sh, sc, ov, httpUri);
        var httpsSE = AddEndpoint(sh, sc, ov, httpsUri);

        // One behavior instance goes on both endpoints, so they share the same validator.
        var behavior = CreateEndpointBehavior(wsSecurityUsername, ov);

        httpSe.Behaviors.Add(behavior);
        httpsSE.Behaviors.Add(behavior);

        return sh;
    }

    /// <summary>
    /// Hosts a service contract <paramref name="sc"/> in a service implementation <paramref name="si"/>
    /// using username token over <paramref name="ov"/> message version, having endpoint with <paramref name="path"/>.
    /// </summary>
    public static ServiceHost CreateServiceHost(object si, Type sc, string path, string wsSecurityUsername,
        MessageVersion ov)
    {
        ServiceHost sh = CreateBaseServiceHost(si, false);

        var uri = new Uri(path);

        var se = AddEndpoint(sh, sc, ov, uri);

        var behavior = CreateEndpointBehavior(wsSecurityUsername, ov);

        se.Behaviors.Add(behavior);

        return sh;
    }

    public static CustomBinding CreateBinding(string scheme, MessageVersion ov)
    {
        // Uri.Scheme is lower case, so an https URI gets TLS transport; any other scheme,
        // including http, gets plain HTTP.
        HttpTransportBindingElement transport = scheme == "https"
            ? (HttpTransportBindingElement) new HttpsTransportBindingElement()
            : new HttpTransportBindingElement();

        // Connections are not kept alive between requests.
        transport.KeepAliveEnabled = false;
        var encoding = new TextMessageEncodingBindingElement {MessageVersion = ov};

        return new CustomBinding(encoding, transport);
    }

    private static ServiceHost CreateBaseServiceHost(object si, bool multithreaded)
    {
        // With no base addresses, each endpoint needs an absolute URI; the service description
        // takes the implementation's type name.
        var sh = new ServiceHost(si, Array.Empty<Uri>()) {Description = {Name = si.GetType().Name}};
        var sb = sh.Description.Behaviors.Find<ServiceBehaviorAttribute>();
        // WCF needs Single instance mode when a host wraps an existing object; with any other mode
        // the host fails when it is opened.
        sb.InstanceContextMode = InstanceContextMode.Single;
        // With this off, messages carrying mustUnderstand headers that no WCF component handles
        // are not rejected.
        sb.ValidateMustUnderstand = false;
        sb.ConcurrencyMode = multithreaded ? ConcurrencyMode.Multiple : ConcurrencyMode.Single;
        return sh;
    }

    private static ServiceEndpoint AddEndpoint(ServiceHost sh, Type sc, MessageVersion ov, Uri uri)
    {
        var binding = CreateBinding(uri.Scheme, ov);
        var se = sh.AddServiceEndpoint(sc, binding, uri);

        // Turns off the HTTP 100-Continue handshake on the service point for this URI.
        System.Net.ServicePointManager.FindServicePoint(uri).Expect100Continue = false;

        return se;
    }

    private static IEndpointBehavior CreateEndpointBehavior(string wsSecurityUsername, MessageVersion ov)
    {
        var validator = new UsernameValidator(wsSecurityUsername);

        // For example, Soap12Version has AddressingVersion.None and gives true;
        // Soap12WsAddressing10Version gives false.
        bool noAddressing = ov.Addressing == AddressingVersion.None;

        var behavior = new OnvifEndpointBehavior(validator, noAddressing);
        return behavior;
    }
}
