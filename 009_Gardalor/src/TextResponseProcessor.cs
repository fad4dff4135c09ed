/*
 * Renders responses as plain text: header lines for timestamp, numeric code and message, an
 * optional byte length, a blank line, then the serialized body. Errors use the same layout with an
 * empty body.
 */
using System;
using System.Net;
using System.Text;
using Gardalor.ClientServer.RawProcessors.ExternalCommands;

/// <summary>
/// Represent plain serialized result for MC API response
/// </summary>
class TextResponseProcessor : McHttpResponseBase
{
  public TextResponseProcessor
    (Action<HttpStatusCode, string, string> func, ResponseSerializer serializer)
    : base(func, serializer)
  {
  }

  protected override string ContentType
  {
    get { return "text/plain"; }
  }

  protected override string SerializeResponse
    (object
      result)
  {
    var strBody =
      requestContext.Serialize(result);

    return FormatResponse(McOldLegacyStatusCode.Success, SuccessStatusText,
      strBody);

  }

  protected override string BuildErrorBody(McOldLegacyStatusCode
    code, string message)
  {
    return FormatResponse(code, message,
      @"");
  }

  /// <summary>
  /// Builds the plain text response with its header lines and body.
  /// </summary>
  /// <param name="code">Process execution error code</param>
  /// <param name="message">Process execution message</param>
  /// <param name="strBody">Serialized result</param>
  /// <returns>Response text</returns>
  private static string FormatResponse(McOldLegacyStatusCode
    code, string message, string
      strBody = "")
  {
    var sb = new StringBuilder();
    sb.AppendLine($@"Timestamp: {DateTime.UtcNow}");
    sb.AppendLine($@"Error code: {(int)code}");
    sb.AppendLine($@"Message: {message}");

    // Body-length counts UTF-8 bytes, not characters, so a body "é" gives 2. The line is left out
    // when the body is empty, as on every error.
    if (!string.IsNullOrEmpty(strBody))
    {
      var bodyLength = Encoding.UTF8.GetBytes(strBody).Length;
      sb.AppendLine($@"Body-length: {bodyLength}");
    }

    // The blank line separates the header lines from the body; an empty body still adds one final
    // empty line.
    sb.AppendLine();
    sb.AppendLine(strBody);
    return sb.ToString();
  }
}
