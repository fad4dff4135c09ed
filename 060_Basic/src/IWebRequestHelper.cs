/*
 * Runs a WebRequest and returns the body as one string, as lines, or the headers. Options, extra
 * headers and cookies default to null, except in GetHeaders, which takes options with no default.
 */
using System.Net;
using System.Collections.Generic;
public interface IWebRequestHelper
{
	string GetResponseString(WebRequest request, RequestOptions options = null, Dictionary<string, string> headers = null, List<Cookie> cookies = null);
	List<string> GetLines(WebRequest request, RequestOptions options = null, Dictionary<string, string> headers = null, List<Cookie> cookies = null);
	Dictionary<string, string> GetHeaders(WebRequest request, RequestOptions options);
	Dictionary<string, string> GetResponseHeaders(WebRequest request, RequestOptions options = null, Dictionary<string, string> headers = null, List<Cookie> cookies = null);
}
