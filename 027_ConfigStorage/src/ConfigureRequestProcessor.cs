/*
 * Handles authenticated /configure HTTP requests against the configuration store. HandleRequest
 * checks that the REST API is enabled, that this server's storage is active and that the caller is
 * in an admin group. It then has RestResourceRouter pick a resource from the URL, and
 * ProcessRestResource dispatches on the HTTP method. GET reads the provider's config; POST, PUT
 * and DELETE edit a deep clone, which is refreshed, auto-fixed, checked for remaining errors and
 * saved. Each caught exception type sets a status code and a RestErrorDescription, and the result
 * of either path is serialized to JSON by WriteResponse.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ConfigProviding;
using ConfigStorage.Rest.Exceptions;
using Newtonsoft.Json;

/// <summary>
/// Registers this class for the request name configure and marks the request as needing
/// authentication.
/// </summary>
[RawRequestProcessorRegInfo(NeedAuth = true, RequestName = "configure", RequestProcessorType = typeof (ConfigureRequestProcessor))]
internal class ConfigureRequestProcessor : HttpRequestProcessorBase
{
    private readonly ClientInfoSettings _clientInfoSettings;
    private readonly IMonitoringGuard _monitoringGuard;
    private static readonly IMcLogger Logger = ErrorReporter.GetLogger("RestConfigure");
    /// <summary>
    /// Built once when the type initializes and shared by every instance's router and its channel
    /// and manufacturer mappers.
    /// </summary>
    private static readonly DeviceCapabilities SupportChecker = new DeviceCapabilities(CameraServiceFactory.Create());
    private readonly RestResourceRouter _resourceRouter;
    public ConfigureRequestProcessor(ClientInfoSettings clientInfoSettings, IMonitoringGuard monitoringGuard)
    {
        _clientInfoSettings = clientInfoSettings;
        _monitoringGuard = monitoringGuard;
        _resourceRouter = new RestResourceRouter(SupportChecker);
    }
    public override void HandleRequest()
    {
        object result;
        try
        {
            Logger.LogInfo(String.Format("Start ({0} | {1})", GetRequest().RawUrl, GetRequest().HttpMethod));
            // Both server-level checks run before the config is read; a failure throws
            // RestUnknownException, answered with 400 and its message.
            CheckRestApiAvailable();
            CheckMainServer();
            var config = _clientInfoSettings.ConfigProvider.GetConfig();
            var user = config.GetAuthorizedUser(GetCredentials());
            // Only members of an admin group get further; anyone else gets 403 with their user
            // name in the message.
            if (! user.Group.IsAdmin)
                throw new RestForbiddenException();
            var resource = _resourceRouter.ResolveResource(GetRequest().RawUrl);
            result = ProcessRestResource(resource, config, user);
        }
        catch (ConfigStorageConfigurationSaveException ex)
        {
            // A ConfigStorageConfigurationSaveException is answered with 409 and reported as
            // concurrent config modification.
            GetResponse().StatusCode = 409;
            result = new Gardalor.ClientServer.Rest.Objects.RestErrorDescription(String.Format("Concurrent config modification is detected ({0} | {1})", GetRequest().RawUrl, GetRequest().HttpMethod));
            Logger.LogException(ex, String.Format("Concurrent config modification is detected ({0} | {1})", GetRequest().RawUrl, GetRequest().HttpMethod));
        }
        catch (RestNotFoundException ex)
        {
            GetResponse().StatusCode = 404;
            result = new Gardalor.ClientServer.Rest.Objects.RestErrorDescription(String.Format("Resource is not found ({0} | {1})", GetRequest().RawUrl, GetRequest().HttpMethod));
            Logger.LogException(ex, String.Format("Resource is not found ({0} | {1})", GetRequest().RawUrl, GetRequest().HttpMethod));
        }
        catch (RestForbiddenException ex)
        {
            GetResponse().StatusCode = 403;
            result = new Gardalor.ClientServer.Rest.Objects.RestErrorDescription(String.Format("Resource is forbidden for user {0} ({1} | {2})", GetCredentials().UserName, GetRequest().RawUrl, GetRequest().HttpMethod));
            Logger.LogException(ex, String.Format("Resource is forbidden for user {0} ({1} | {2})", GetCredentials().UserName, GetRequest().RawUrl, GetRequest().HttpMethod));
        }
        catch (RestParsingException ex)
        {
            // Parsing, unknown and broken-configuration errors all give 400 and pass the exception
            // message to the client.
            GetResponse().StatusCode = 400;
            result = new Gardalor.ClientServer.Rest.Objects.RestErrorDescription(String.Format("Rest parsing exception: {0} ({1} | {2})", ex.Message, GetRequest().RawUrl, GetRequest().HttpMethod));
            Logger.LogException(ex, String.Format("RestParsingException: {0} ({1})", GetRequest().RawUrl, GetRequest().HttpMethod));
        }
        catch (RestUnknownException ex)
        {
            GetResponse().StatusCode = 400;
            result = new Gardalor.ClientServer.Rest.Objects.RestErrorDescription(String.Format("Rest unknown exception: {0} ({1} | {2})", ex.Message, GetRequest().RawUrl, GetRequest().HttpMethod));
            Logger.LogException(ex, String.Format("RestUnknownException: {0} ({1})", GetRequest().RawUrl, GetRequest().HttpMethod));
        }
        catch (RestConfigurationBrokenException ex)
        {
            GetResponse().StatusCode = 400;
            result = new Gardalor.ClientServer.Rest.Objects.RestErrorDescription(String.Format("Rest configuration broken exception: {0} ({1} | {2})", ex.Message, GetRequest().RawUrl, GetRequest().HttpMethod));
            Logger.LogException(ex, String.Format("RestConfigurationBrokenException: {0} ({1})", GetRequest().RawUrl, GetRequest().HttpMethod));
        }
        catch (Exception ex)
        {
            // Any other exception also gives 400, but the client sees only the URL and method
            // while the exception goes to the log.
            GetResponse().StatusCode = 400;
            result = new Gardalor.ClientServer.Rest.Objects.RestErrorDescription(String.Format("Exception occured ({0} | {1})", GetRequest().RawUrl, GetRequest().HttpMethod));
            Logger.LogException(ex, String.Format("Exception: {0} ({1})", GetRequest().RawUrl, GetRequest().HttpMethod));
        }
        // Reached from success and from every catch, so each request gets a JSON body: the
        // resource result or a RestErrorDescription.
        Logger.LogInfo(String.Format("Generating response ({0} | {1})", GetRequest().RawUrl, GetRequest().HttpMethod));
        WriteResponse(result);
        Logger.LogInfo(String.Format("Finish ({0} | {1})", GetRequest().RawUrl, GetRequest().HttpMethod));
    }
    private void CheckMainServer()
    {
        // Configuration requests are accepted only on the server whose storage status reports
        // active.
        if (! _clientInfoSettings.ConfigProvider.GetStorageStatus().IsActive)
            throw new RestUnknownException("Current server is not main server of system. Please, send REST API (/configure) requests to main server.");
    }
    private void CheckRestApiAvailable()
    {
        if (_monitoringGuard.IsRestApiDisabled())
            throw new RestUnknownException("REST API is not available for current product version.");
    }
    private object ProcessRestResource(RestResource restResource, Gardalor.Config.CommonConfig config, Gardalor.Config.User user)
    {
        object result;
        bool needSave = false;
        // The method name is lowercased, so GET and get match alike; any method outside the four
        // cases becomes RestNotFoundException and so 404.
        string method = GetRequest().HttpMethod.ToLowerInvariant();
        switch (method)
        {
            case "get":
                result = restResource.Get(config);
                break;
            case "post":
                // Edits act on a deep clone, so the resource never touches the provider's config
                // object; only the clone is checked and saved.
                config = ObjectCloner.DeepClone<Gardalor.Config.CommonConfig>(config);
                using (StreamReader reader = new StreamReader(GetRequest().InputStream, Encoding.UTF8))
                {
                    string body = reader.ReadToEnd();
                    Logger.LogInfo(String.Format("Processing post ({0} chars)", body.Length));
                    // POST returns whatever the resource produces, while PUT and DELETE reply with
                    // a bare object that serializes to {}.
                    result = restResource.Post(config, body);
                }
                needSave = true;
                break;
            case "put":
                config = ObjectCloner.DeepClone<Gardalor.Config.CommonConfig>(config);
                using (StreamReader reader = new StreamReader(GetRequest().InputStream, Encoding.UTF8))
                {
                    string body = reader.ReadToEnd();
                    Logger.LogInfo(String.Format("Processing put ({0} chars)", body.Length));
                    restResource.Put(config, body);
                    result = new object();
                }
                needSave = true;
                break;
            case "delete":
                config = ObjectCloner.DeepClone<Gardalor.Config.CommonConfig>(config);
                restResource.Delete(config);
                result = new object();
                needSave = true;
                break;
            default:
                throw new RestNotFoundException();
        }
        // Order matters: listeners are notified, automatic fixes run, remaining errors are
        // checked, and SaveConfig is reached only if that check throws nothing.
        if (needSave)
        {
            Logger.LogInfo("Saving config");
            config.NotifyChannelsConfigChanged(null);
            config.CheckConfigIntegrityAndFixIfCan();
            CheckConfigurationBrokenErrors(config, user);
            _clientInfoSettings.ConfigSaver.SaveConfig(config);
        }
        return result;
    }
    [SuppressMessage("ReSharper", "AccessToModifiedClosure")]
    private void CheckConfigurationBrokenErrors(Gardalor.Config.CommonConfig config, Gardalor.Config.User user)
    {
        string errors = String.Empty;
        // ConfigIntegrityChecker runs for the user's group with ChannelBindingStub, so binding
        // steps do nothing during the check.
        var channelBinding = new ChannelBindingStub();
        var checker = new ConfigIntegrityChecker(config, user.Group, _monitoringGuard, (IChannelBindingHandler)channelBinding);
        // Errors arrive through this subscription while Check runs; each description is appended
        // with a newline to the captured string, which the modified-closure suppression covers.
        checker.SubscribeErrors(error => errors += error.GetDescription() + Environment.NewLine);
        checker.Check();
        // Any collected text aborts the save; errors A and B become the message A newline B
        // newline, returned with 400.
        if (!string.IsNullOrEmpty(errors))
            throw new RestConfigurationBrokenException(errors);
    }
    private void WriteResponse(object result)
    {
        // The request stream is closed before writing, including on error paths where the body was
        // never read.
        GetRequest().InputStream.Close();
        GetResponse().ContentType = "text/json";
        GetResponse().ContentEncoding = Encoding.UTF8;
        string json = JsonConvert.SerializeObject(result);
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
        // The length comes from the UTF-8 bytes, not the string: a body containing é counts that
        // one character as two bytes.
        GetResponse().ContentLength64 = bytes.Length;
        GetResponse().OutputStream.Write(bytes, 0, bytes.Length);
    }
}
