/*
 * Serves authenticated REST requests named "api": it checks that the REST API is enabled, reads
 * the single-server config, requires the session to be allowed to configure, then resolves the URL
 * to a RestResource through RestResourceRouter and runs the HTTP method against the config. Every
 * outcome, including each caught exception, ends as one object that SendResponse serializes to
 * JSON, so the client always gets a body. Caught exceptions become a status code plus a
 * RestErrorDescription: 409 for a config save conflict, 404, 403, and 400 for parsing, unknown and
 * any other failure.
 */
using System;
using System.Text;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects;
using System.Net;
using Gardalor.ConfigProviding;
using Gardalor.Monitoring;
using Gardalor.RealTimeFrameProviding;
using Newtonsoft.Json;

[RawRequestProcessorRegInfo(RequestName = "api", NeedAuth = true, RequestProcessorType = typeof(ApiRequestProcessor))]
internal class ApiRequestProcessor : RequestProcessorBase
{
    private static readonly IMcLogger s_logger = Logger.CreateLogger("RestApi");

    private readonly IAuthorizator _authorizator;
    private readonly ISingleServerConfigReader _singleServerConfigReader;

    private readonly IDisabledFeaturesInfo _disabledFeaturesInfo;
    private readonly RestResourceRouter _restPathProcessor;

    public ApiRequestProcessor(IDisabledFeaturesInfo disabledFeaturesInfo, IVideoServerProvider videoServerProvider, IAuthorizator authorizator, IRtChannelsProvider rtChannelsProvider, ISingleServerConfigReader singleServerConfigReader)
    {
        _disabledFeaturesInfo = disabledFeaturesInfo;
        _authorizator = authorizator;
        _singleServerConfigReader = singleServerConfigReader;
        // One router per processor; it builds the channel mappers once from the two providers and
        // hands them to each resource it resolves.
        _restPathProcessor = new RestResourceRouter(videoServerProvider, rtChannelsProvider);
    }

    public override void ProcessRequest()
    {
        object response;

        try
        {
            s_logger.LogInfo($"Start ({Request.RawUrl} | {Request.HttpMethod})");

            // The checks run in this order, so a disabled REST API answers 400 before the config
            // or the user's rights are looked at, and a user who can't configure gets 403 even for
            // a path that would not resolve.
            CheckRestApiAvailable();

            // The null-conditional makes both a missing server config and one with a null Config
            // end in RestUnknownException, hence 400.
            var config = _singleServerConfigReader.TryGetSingleServerConfig()?.Config;

            if (config == null)
                throw new RestUnknownException("Can't get config");

            if (!_authorizator.CanConfigure(Session))
                throw new RestForbiddenException();

            var restResource = _restPathProcessor.Resolve(Request.RawUrl);
            response = ProcessRestResource(restResource, config);
        }
        catch (ConfigStorageConfigurationSaveException e)
        {
            Response.StatusCode = (int) HttpStatusCode.Conflict;
            response = new RestErrorDescription($"Concurrent config modification is detected ({Request.RawUrl} | {Request.HttpMethod})");
            s_logger.LogException(e, $"Concurrent config modification is detected ({Request.RawUrl} | {Request.HttpMethod})");
        }
        catch (RestNotFoundException e)
        {
            Response.StatusCode = (int) HttpStatusCode.NotFound;
            response = new RestErrorDescription($"Resource is not found ({Request.RawUrl} | {Request.HttpMethod})");
            s_logger.LogException(e, $"Resource is not found ({Request.RawUrl} | {Request.HttpMethod})");
        }
        catch (RestForbiddenException e)
        {
            Response.StatusCode = (int) HttpStatusCode.Forbidden;
            response = new RestErrorDescription($"Resource is forbidden for user {Session.UserName} ({Request.RawUrl} | {Request.HttpMethod})");
            s_logger.LogException(e, $"Resource is forbidden for user {Session.UserName} ({Request.RawUrl} | {Request.HttpMethod})");
        }
        catch (RestParsingException e)
        {
            Response.StatusCode = (int) HttpStatusCode.BadRequest;
            response = new RestErrorDescription($"Rest parsing exception: {e.Message} ({Request.RawUrl} | {Request.HttpMethod})");
            s_logger.LogException(e, $"RestParsingException: {Request.RawUrl} ({Request.HttpMethod})");
        }
        catch (RestUnknownException e)
        {
            Response.StatusCode = (int) HttpStatusCode.BadRequest;
            response = new RestErrorDescription($"Rest unknown exception: {e.Message} ({Request.RawUrl} | {Request.HttpMethod})");
            s_logger.LogException(e, $"RestUnknownException: {Request.RawUrl} ({Request.HttpMethod})");
        }
        catch (Exception e)
        {
            // Anything else also gives 400; the body carries only a generic message while the log
            // gets the full exception.
            Response.StatusCode = (int) HttpStatusCode.BadRequest;
            response = new RestErrorDescription($"Exception occured ({Request.RawUrl} | {Request.HttpMethod})");
            s_logger.LogException(e, $"Exception: {Request.RawUrl} ({Request.HttpMethod})");
        }

        s_logger.LogInfo($"Generating response ({Request.RawUrl} | {Request.HttpMethod})");
        // Reached after every branch, so success and error bodies go out the same way.
        SendResponse(response);
        s_logger.LogInfo($"Finish ({Request.RawUrl} | {Request.HttpMethod})");
    }

    private void CheckRestApiAvailable()
    {
        if (_disabledFeaturesInfo.IsRestApiDisabled())
            throw new RestUnknownException("REST API is not available for current product version.");
    }

    private object ProcessRestResource(RestResource restResource, CommonConfig config)
    {
        object response;

        // The method name is lower-cased first, so "GET" and "get" both match; any other verb
        // gives 404 and never reaches the resource's Post, Put or Delete.
        switch (Request.HttpMethod.ToLowerInvariant())
        {
            case "get":
                response = restResource.Get(config);
                break;

            default:
                throw new RestNotFoundException();
        }
        return response;
    }

    private void SendResponse(object response)
    {
        // The request body is not read here; its stream is closed before the reply is written.
        Request.InputStream.Close();

        Response.ContentType = "text/json";
        Response.ContentEncoding = Encoding.UTF8;

        var json = JsonConvert.SerializeObject(response);
        var bytes = Encoding.UTF8.GetBytes(json);

        // The length is the UTF-8 byte count, not the string length: "é" is one char but two
        // bytes.
        Response.ContentLength64 = bytes.Length;
        Response.OutputStream.Write(bytes, 0, bytes.Length);
    }
}
