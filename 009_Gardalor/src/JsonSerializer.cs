/*
 * Turns an object into JSON text and passes it through WrapContent. WrapContent returns it
 * unchanged here, and subclasses override it to frame the output.
 */
using System;
using System.Web.SessionState;

/// <summary>
/// Contains functionality to convert an object instance to a JSON string.
/// </summary>
class JsonSerializer : ResponseSerializer
{
  /// <summary>
  /// Convert an object as a loosely-typed JSON string.
  /// </summary>
  /// <param name="obj">Object instance to serialize</param>
  /// <returns>JSON</returns>
  public override string Serialize(object
    obj)
  {
    string strJson =
      JsonConverter.
        Serialize(obj, true); // Serialize object as JSON
    return WrapContent(strJson);
  }

  /// <summary>
  /// Returns JSON as it is.
  /// </summary>
  /// <param name="content">Jsonized object. No need to create new objects</param>
  protected virtual string WrapContent(string
    content)
  {
    // Identity hook; JsonpSerializer overrides it to wrap the JSON in a callback call.
    return content;
  }

  public override string ContentType
  {
    get { return @"application/json"; }
  }
} // class
