using System.Collections.Generic;
using System.Net;
using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// A raw HTTP processor that answers one request: PrepareResponse sets up the response, then HandleRequest
/// (whose default runs ExecuteExport) writes the answer. Each request is logged unless the processor turns that
/// off (a long export).
/// </summary>
internal abstract class HttpRequestProcessorBase : RequestProcessorBase
{
    private static readonly IMcLogger RequestsLog = Logger.CreateLogger("HttpRequests");
    private bool _requestLoggingDisabled;

    public sealed override void ProcessRequest()
    {
        PrepareResponse();
        if (!_requestLoggingDisabled)
            RequestsLog.LogInfo(GetRequest().HttpMethod + " " + GetRequest().RawUrl);
        HandleRequest();
    }

    protected virtual void PrepareResponse()
    {
    }

    public virtual void HandleRequest()
    {
        ExecuteExport();
    }

    public virtual void ExecuteExport()
    {
    }

    /// <summary>The query parameters, names without case.</summary>
    protected Dictionary<string, string> RequestParameters
    {
        get { return GetQueryString(); }
    }

    protected void DisableRequestLogging()
    {
        _requestLoggingDisabled = true;
    }

    /// <summary>Ends the request with 400 and the message as its text.</summary>
    protected void FinalResponse(string message)
    {
        TrySetResult(HttpStatusCode.BadRequest, message);
    }
}
