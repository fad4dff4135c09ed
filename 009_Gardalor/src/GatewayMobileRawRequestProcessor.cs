/*
 * Serves the "site" and "mobile" raw HTTP requests by forwarding each one to a web address
 * resolved from the local endpoint the request arrived on. GatewayMobileRawRequestProcessor only
 * registers the same behaviour under another request name. Gateway settings, read from the cache
 * once at construction, can refuse the request outright or make it a redirect instead of a proxied
 * call.
 */
using System.Net;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.Util;

/// <summary>
/// Для совместимости со старыми версиями мобильного демона
/// </summary>
[RawRequestProcessorRegInfo(NeedAuth = false, RequestName = "mobile", RequestProcessorType = typeof(GatewayMobileRawRequestProcessor))]
internal class GatewayMobileRawRequestProcessor : ServerSettingsRequestProcessor
{
    public GatewayMobileRawRequestProcessor(PlatformServicesProvider platformServicesProvider, IServerSettingsCache serverSettingsCache)
        : base(platformServicesProvider, serverSettingsCache)
    {            
    }
}

[RawRequestProcessorRegInfo(NeedAuth = false, RequestName = "site", RequestProcessorType = typeof(ServerSettingsRequestProcessor))]
internal class ServerSettingsRequestProcessor : RequestProcessorBase
{
    #region private members
    private readonly PlatformServicesProvider _platformServicesProvider;
    private readonly ServerSettings _serverSettings;
    #endregion

    #region protected members
    /// <summary>
    /// The timeout passed to ProxyHttpRequest. It is protected so derived processors can change it.
    /// </summary>
    protected int _responseTimeout = 15000;
    #endregion

    #region public methods
    public ServerSettingsRequestProcessor(PlatformServicesProvider platformServicesProvider,
                                          IServerSettingsCache serverSettingsCache)
    {
        _platformServicesProvider = platformServicesProvider;
        // Read from the cache once, here. A null result turns off both the ForbidGateway and the
        // ForbidProxy checks.
        _serverSettings = serverSettingsCache.GetCachedServerSettings();
    }

    protected override void _WriteCommonHeaders()
    {
        // Lets browser pages from any origin read these responses.
        GetResponse().AddHeader("Access-Control-Allow-Origin", "*");
    }

    public override void ProcessRequest()
    {
        Statistic.MethodCalled("HttpSiteVideo");

        if (_serverSettings != null)
        {
            if (_serverSettings.GatewaySettings.ForbidGateway)
            {
                HttpHelper.SendWebErrorMessage(GetContext().Response, HttpStatusCode.Forbidden, "TalroRel is forbidden");
                return;
            }
        }

        var appConfigManager = ServerContext.GetGatewayResolver();

        // The host part of the local endpoint picks which internal address is used, so the address
        // matches the binding the request came in on.
        var ip = UrlHelper.GetHostFromUrl(GetRequest().LocalEndPoint.ToString());

        var address = appConfigManager.GetInternalWebUrlBasedOnBindingAddress(ip);
        // A null or empty address ends the request with 404.
        if (string.IsNullOrEmpty(address))
        {
            Logger.LogInfo("Ошибка получения адреса TalroRel, возможно приложение не работает. Закрываем запрос.");
            HttpHelper.SendWebErrorMessage(GetContext().Response, HttpStatusCode.NotFound, "TalroRel not found");
            return;
        }

        // Proxying is the default, and it is used when settings are null or ForbidProxy is false.
        // Otherwise the request body is closed and the client is redirected to the address plus
        // the original RawUrl, so a RawUrl of "/site/index.html" is appended unchanged.
        if (_serverSettings == null || _serverSettings.GatewaySettings.ForbidProxy == false)
        {
            var httpRequestClient = _platformServicesProvider.CreateHttpRequestClient();

            HttpHelper.ProxyHttpRequest(GetContext(), httpRequestClient, address, _responseTimeout);
        }
        else
        {
            GetRequest().InputStream.Close();
            GetResponse().Redirect(address + GetRequest().RawUrl);
        }
    }
    #endregion
}
