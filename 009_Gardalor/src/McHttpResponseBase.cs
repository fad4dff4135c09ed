/*
 * Chooses a response format from the request and sends replies through a caller-supplied delegate
 * that takes status, content type and body. Create returns a JSONP processor when the query asks
 * for jsonp or has a callback, a serialized processor when the Accept header mentions XML or JSON,
 * and a plain-text one otherwise. Successful replies go out as 200 with the subclass's serialized
 * body. Error replies translate a legacy status code to an HTTP status through StatusCodeMap and
 * let the subclass build the body. HttpRequestHelpers holds the header and parameter tests that
 * Create uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using Gardalor;
using Gardalor.ClientServer.RawProcessors.ExternalCommands;

public abstract class McHttpResponseBase
{
  protected const string SuccessStatusText = "Success";

  protected readonly ResponseSerializer requestContext;

  private readonly Action<HttpStatusCode, string, string> _sendResponse;

  protected abstract string ContentType {
    get;
  }

  protected abstract string SerializeResponse(object response);

  protected abstract string BuildErrorBody(
    McOldLegacyStatusCode statusCode,
    string message
  );

  protected McHttpResponseBase(
    Action<HttpStatusCode, string, string> sendResponse,
    ResponseSerializer serializer
  ) {
    _sendResponse = sendResponse;
    requestContext = serializer;
  }

  public static McHttpResponseBase
    Create(
      Action<HttpStatusCode, string, string> sendResponse,
      Dictionary<string, string> parameters,
      NameValueCollection headers
    ) {
    ResponseSerializer impl =
      ResponseSerializer.Create(
        parameters,
        headers,
        false);

    // Tested first, so a JSONP request gets the JSONP processor even if its Accept header names
    // XML or JSON.
    if (HttpRequestHelpers
      .IsJsonpRequest(parameters))
      return new JsonResponseProcessor(sendResponse, impl);
    // This is a substring match, so a value such as "application/json; charset=utf-8" also
    // qualifies.
    if (HttpRequestHelpers
      .HasHeaderValue(
          headers,
          HttpRequestHeader.Accept,
          "application/xml") ||
      HttpRequestHelpers
        .HasHeaderValue(
          headers,
          HttpRequestHeader.Accept,
          "application/json"))
      return new SerializedResponseProcessor(sendResponse, impl);
    return new TextResponseProcessor(sendResponse, impl);
  }

  public void Respond(object response) {
    string serializedResponse = SerializeResponse(response);
    _sendResponse(
      HttpStatusCode.OK,
      ContentType,
      serializedResponse);
  }

  public void RespondUnknownCommand()
    => RespondError(
      McOldLegacyStatusCode.UnknownCommand,
      "Unknown command");

  public void RespondBadRequest()
    => RespondError(
      McOldLegacyStatusCode.BadRequest,
      "Bad command arguments");

  public void RespondInternalError()
    => RespondError(
      McOldLegacyStatusCode.InternalError,
      "Internal error");

  public void RespondClientNotFound()
    => RespondError(
      McOldLegacyStatusCode.ClientNotFound,
      "Client not found error");

  private void RespondError(
    McOldLegacyStatusCode legacyStatusCode,
    string message
  ) {
    HttpStatusCode statusCode =
      ToHttpStatusCode(legacyStatusCode);
    string arg =
      BuildErrorBody(legacyStatusCode, message);
    _sendResponse(
      statusCode,
      ContentType,
      arg);
  }

  private static HttpStatusCode ToHttpStatusCode(
    McOldLegacyStatusCode legacyStatusCode
  ) {
    // Every code passed to RespondError must have an entry in StatusCodeMap. A missing entry
    // throws GardalorException and no reply is sent.
    if (!StatusCodeMap.TryGetValue(
        legacyStatusCode,
        out HttpStatusCode statusCode))
      throw new GardalorException(
        string.Format(
          "McHttpResponse: there is no conformity between McHttpStatusCode:\"{0}\" and HttpStatusCode",
          legacyStatusCode));

    return statusCode;
  }

  /// <summary>
  /// Several legacy codes share an HTTP code: UnknownCommand and BadRequest both give 400, and
  /// ClientNotFound gives 403.
  /// </summary>
  private static readonly
    Dictionary<McOldLegacyStatusCode, HttpStatusCode>
    StatusCodeMap =
      new Dictionary<McOldLegacyStatusCode, HttpStatusCode>
      {
        { McOldLegacyStatusCode.Success, HttpStatusCode.OK },
        { McOldLegacyStatusCode.BadRequest, HttpStatusCode.BadRequest },
        { McOldLegacyStatusCode.UnknownCommand, HttpStatusCode.BadRequest },
        { McOldLegacyStatusCode.ClientNotFound, HttpStatusCode.Forbidden },
        { McOldLegacyStatusCode.InternalError, HttpStatusCode.InternalServerError }
      };
}

internal static
  class HttpRequestHelpers
{
  public static bool HasHeaderValue(
    this NameValueCollection headers,
    HttpRequestHeader header,
    string value
  ) {
    // The enum name is used as the header key, so HttpRequestHeader.Accept looks up "Accept".
    string[] values = headers.GetValues(header.ToString());
    if (values != null)
    {
      foreach (string headerValue in values)
      {
        // Contains is an ordinal, case-sensitive test on each value of the header.
        if (headerValue.Contains(value))
          return true;
      }
    }

    return false;
  }

  public static bool HasParameterValue(
    this Dictionary<string, string> parameters,
    string name,
    string value
  ) {
    // Only the stored value is lowercased, so the expected value must be passed in lower case for
    // a match.
    return parameters.TryGetValue(name, out string parameterValue) &&
      parameterValue.ToLowerInvariant() == value;
  }

  public static bool IsJsonpRequest(
    this Dictionary<string, string> parameters
  ) {
    bool isJsonp =
      parameters.HasParameterValue("responsetype", "jsonp");
    // A callback parameter alone makes the request JSONP, whatever its value.
    isJsonp |= parameters.ContainsKey("callback");

    return isJsonp;
  }
}
