/*
 * Produces JSONP: JSON from the base serializer is wrapped in a call to a callback named by the
 * request's "callback" parameter.
 */
using System.Collections.Generic;

class JsonpSerializer :
  JsonSerializer
{
  private readonly string _callbackName;

  public JsonpSerializer(Dictionary<string, string>
    requestParameters)
  {
    if (!
      requestParameters.TryGetValue(@"callback",
        out _callbackName) ||
      !IsValidCallbackName(_callbackName))
    {
      // Used when the parameter is missing or fails validation.
      _callbackName = @"jsonMethod";
    }
  }

  /// <summary>
  /// Checks that the callback name is a plain or dotted script identifier.
  /// </summary>
  private static bool IsValidCallbackName(string name)
  {
    if (string.IsNullOrEmpty(name))
      return false;

    // Each dot-separated part must be non-empty, must not start with a digit and may hold only
    // letters, digits, '_' or '$'. "app.onData" passes; "a..b" and "1x" fail.
    foreach (string part in name.Split('.'))
    {
      if (part.Length == 0 || char.IsDigit(part[0]))
        return false;
      foreach (char c in part)
      {
        if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$'))
          return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Wraps JSON into a call of the callback function.
  /// </summary>
  /// <param name="content">Jsonized object. No need to create new objects</param>
  protected override string WrapContent(string
    content)
  {
    return
      $"{_callbackName}( \n {content} \n);";
  }

  public override string ContentType
  {
    get { return @"application/javascript"; }
  }
}
