/*
 * Request abstraction exposing only the response body as a Stream.
 */
using System.IO;
public interface HttpRequest
{
	Stream GetResponseStream();
}
