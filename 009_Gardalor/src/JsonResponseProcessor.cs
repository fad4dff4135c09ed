/*
 * Wraps every result in a JSON envelope: an Info prologue with status code, UTC timestamp and
 * message, and the payload under Result. Successes carry the success code and text, and errors
 * reuse the same envelope with a null Result. Bodies are serialized through requestContext, while
 * the content type reported here is fixed.
 */
using System;
using System.Net;
using Gardalor.ClientServer.RawProcessors.ExternalCommands;

/// <summary>
/// Represents json result object for ResultSerializer
/// </summary>
class JsonResponseProcessor : McHttpResponseBase
{
  public JsonResponseProcessor
    (Action<HttpStatusCode, string, string> func, ResponseSerializer serializer)
    : base(func, serializer)
  {
  }

  protected override string ContentType
  {
    // Returned whichever serializer produced the body.
    get { return "application/javascript"; }
  }

  protected override string SerializeResponse
    (object
      result)
  {
    var jsonResult = CreateJsonResult(result,
      McOldLegacyStatusCode.Success, SuccessStatusText);

    return requestContext.
      Serialize(jsonResult);
  }

  /// <summary>
  /// Generate JSON result object
  /// </summary>
  /// <param name="result">Message result</param>
  /// <param name="code">Process execution error code</param>
  /// <param name="message">Process execution error message</param>
  /// <returns>Message result wrapper</returns>
  private static JsonResult CreateJsonResult(object
    result, McOldLegacyStatusCode
      code, string message)
  {
    var prOl =
      new JsonPrologue { ErrorCode = (int)code, Timestamp = DateTime.UtcNow, Message = message };
    var re = new JsonResult { Info = prOl, Result = result };
    return re;
  }

  protected override string BuildErrorBody
    (McOldLegacyStatusCode
      code, string message)
  {
    // An error body has the same shape as a success body, so clients can read Info.ErrorCode in
    // both cases.
    JsonResult errorResult = CreateJsonResult(null, code, message);
    return requestContext.
      Serialize(errorResult);
  }

  /// <summary>
  /// Represents json prologue
  /// </summary>
  [Serializable]
  class JsonPrologue
  {
    public DateTime Timestamp { get; set; }
    public int ErrorCode { get; set; }
    public string Message { get; set; }
  }
  /// <summary>
  /// Represents the json response object including the prologue
  /// </summary>
  [Serializable]
  class JsonResult
  {
    public JsonPrologue Info { get; set; }
    public object Result { get; set; }
  }
}
