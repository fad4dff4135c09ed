/*
 * Chooses and implements the response body format. Create checks the request in a fixed order and
 * returns a JSON, JSONP or XML serializer. Each serializer exposes Serialize and the MIME type
 * that matches its output, and XML is the fallback when nothing selects another format.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;

/// <summary>
/// Provides serializers and generator for MC message result serializing.
/// </summary>
public abstract class ResponseSerializer
{
  /// <summary>
  /// Serialize methodResult object to string
  /// </summary>
  /// <param name="obj"></param>
  /// <returns></returns>
  public abstract string Serialize(object
      obj);

  /// <summary>
  /// Return MIME content type
  /// </summary>
  public abstract string ContentType { get; }

  // ------------------------------------------------------------------------------
  /// <summary>
  /// Creates a serializer for the requested response format.
  /// </summary>
  /// <param name="parameters">Request parameters</param>
  /// <param name="headers">Headers of GET request, "Accept" is checked</param>
  /// <param name="pbFixRootSrlz">Serialize XML with the default namespace</param>
  public static ResponseSerializer Create(Dictionary<string, string> parameters, NameValueCollection
    headers, bool pbFixRootSrlz = false)
  {
    // An explicit responsetype=json parameter wins over every other check, including the Accept
    // header.
    if (HttpRequestHelpers.HasParameterValue(parameters,
        @"responsetype", @"json"))
    {
      return new JsonSerializer();
    }
    if (HttpRequestHelpers.IsJsonpRequest(parameters))
    {
      return new JsonpSerializer(parameters);
    }
    // When the Accept header matches both XML and JSON, the XML check comes first and wins.
    if (HttpRequestHelpers.HasHeaderValue(headers, HttpRequestHeader.Accept, @"application/xml"))
    {
      return new XmlResponseSerializer(pbFixRootSrlz);
    }
    if (HttpRequestHelpers.HasHeaderValue(headers, HttpRequestHeader.Accept, @"application/json"))
    {
      return new JsonSerializer();
    }

    return new XmlResponseSerializer(pbFixRootSrlz);
  }
} // class

/// <summary>
/// Contains functionality to convert an object instance to a XML string.
/// </summary>
class XmlResponseSerializer : ResponseSerializer
{
  private const string DefaultNamespace = "http://www.vendor.example";
  
  /// <summary>
  /// When true, the serializer is built with DefaultNamespace as its default namespace; otherwise
  /// with an empty one.
  /// </summary>
  private readonly bool _useDefaultNamespace = false;
  public XmlResponseSerializer(bool
    useDefaultNamespace)
  {
    _useDefaultNamespace = useDefaultNamespace;
  }

  /// <summary>
  /// Convert an object as a loosely-typed XML string.
  /// </summary>
  /// <param name="obj">Object instance to serialize</param>
  /// <returns>Serialized object</returns>
  public override string Serialize(object
      obj)
  {
    // A null object yields an empty body rather than an XML document.
    if (obj == null)
      return string.Empty;

    // Output is indented by two spaces per level, with CRLF line breaks.
    var settings = new System.Xml.XmlWriterSettings
    {
      Indent = true,
      IndentChars = @"  ",
      NewLineChars = "\r\n",
      Encoding = System.Text.Encoding.UTF8
    };

    string defaultNamespace = _useDefaultNamespace
      ? DefaultNamespace
      : string.Empty;

    // The serializer is built for the runtime type of obj, so derived types serialize with their
    // own members.
    var x_srlz = new System.Xml.Serialization.XmlSerializer(obj.
      GetType(), defaultNamespace);

    var sb = new System.Text.StringBuilder();
    using (var xw = System.Xml.XmlWriter.Create(sb, settings))
    {
      x_srlz.Serialize(xw, obj);
    } // IDisposable

    return sb.ToString();
  }

  public override string ContentType
  {
    get { return @"text/xml"; }
  }
} // class
