using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;

internal sealed class HeadRequestServer : IDisposable
{
	/// <summary>
	/// Unused by the comparison below, which uses its own method string.
	/// </summary>
	private const string HeadMethod = "HEAD";

	private readonly HttpListener _listener;
	public HeadRequestServer()
	{
		_listener = CreateListener();
	}

	/// <summary>
	/// prefix is the text written back to non-HEAD requests; url is what the listener is registered
	/// on.
	/// </summary>
	public void Start(CancellationToken cancelToken, string prefix, string url)
	{
		// Write failures to clients that have gone away are not thrown back into the handler.
		SetIgnoreWriteExceptions(_listener, true);
		AddPrefix(GetPrefixes(_listener), url);
		StartListener(_listener);
		// LongRunning asks for a dedicated thread, since the accept loop runs until cancellation.
		// The token only keeps a not-yet-started task from running; a running loop checks it
		// between requests.
		GetTaskFactory().StartNew(new Func<object, Task>(state => ListenAsync(prefix, cancelToken)), (object)TaskCreationOptions.LongRunning, cancelToken);
	}

	public void Dispose()
	{
		CloseListener(_listener);
	}

	private async Task ListenAsync(string prefix, CancellationToken cancelToken)
	{
		// Cancellation is seen only after the pending accept completes; Dispose closing the
		// listener is what ends a blocked wait.
		while (!cancelToken.IsCancellationRequested)
		{
			try
			{
				HttpListenerContext context = await GetNextContextAsync(_listener);
				await HandleRequestAsync(context, prefix);
			}
			catch (TaskCanceledException)
			{
				// Leaves the loop for good; any other error is logged and the next request is
				// accepted.
				return;
			}
			catch (Exception ex)
			{
				LoggerProvider.GetLogger().LogInfoException(ex, Module.v<string>(4208155992u));
			}
		}
	}

	/// <summary>
	/// Remote address and method start empty so the error log still formats when they were never
	/// read.
	/// </summary>
	private static async Task HandleRequestAsync(HttpListenerContext context, string prefix)
	{
		string remoteAddress = string.Empty;
		string method = string.Empty;
		try
		{
			// The using block disposes the response on every path, including the early HEAD
			// return, which sends the reply.
			using (HttpListenerResponse response = GetResponse(context))
			{
				if (IsSameText(GetRequestMethod(GetContextRequest(context)), Module.v<string>(4128832289u)))
				{
					RespondToHead(context);
					return;
				}
				if (GetRemoteEndPoint(GetContextRequest(context)) != null)
				{
					remoteAddress = ToStringValue(GetRemoteEndPoint(GetContextRequest(context)));
					method = GetRequestMethod(GetContextRequest(context));
				}
				await WriteBodyAsync(context, prefix, response);
			}
		}
		catch (HttpListenerException)
		{
		}
		catch (Exception ex)
		{
			LoggerProvider.GetLogger().LogInfoException(ex, string.Format(Module.y<string>(1191091332u), remoteAddress, method));
		}
	}

	/// <summary>
	/// Empty success reply: headers cleared, zero length, status 200.
	/// </summary>
	private static void RespondToHead(HttpListenerContext context)
	{
		ClearHeaders(GetHeaders(GetResponse(context)));
		SetContentLength(GetResponse(context), 0L);
		SetStatusCode(GetResponse(context), 200);
	}

	private static async Task WriteBodyAsync(HttpListenerContext context, string text, HttpListenerResponse response)
	{
		// The length is set from the encoded bytes, not the string, so multi-byte characters count
		// correctly; e.g. "é" is one char but two UTF-8 bytes.
		byte[] bytes = EncodeText(GetUtf8Encoding(), text);
		SetContentLength(GetResponse(context), bytes.Length);
		// Disposing the output stream finishes the body before the response itself is disposed.
		using (Stream stream = GetOutputStream(response))
		{
			await WriteStreamAsync(stream, bytes, 0, bytes.Length);
		}
	}

	internal static HttpListener CreateListener()
	{
		return new HttpListener();
	}

	internal static void SetIgnoreWriteExceptions(HttpListener listener, bool value)
	{
		listener.IgnoreWriteExceptions = value;
	}

	internal static HttpListenerPrefixCollection GetPrefixes(HttpListener listener)
	{
		return listener.Prefixes;
	}

	internal static void AddPrefix(HttpListenerPrefixCollection prefixes, string prefix)
	{
		prefixes.Add(prefix);
	}

	internal static void StartListener(HttpListener listener)
	{
		listener.Start();
	}

	internal static TaskFactory GetTaskFactory()
	{
		return Task.Factory;
	}

	internal static void CloseListener(HttpListener listener)
	{
		listener.Close();
	}

	internal static HttpListenerResponse GetResponse(HttpListenerContext context)
	{
		return context.Response;
	}

	internal static WebHeaderCollection GetHeaders(HttpListenerResponse response)
	{
		return response.Headers;
	}

	internal static void ClearHeaders(NameValueCollection headers)
	{
		headers.Clear();
	}

	internal static void SetContentLength(HttpListenerResponse response, long length)
	{
		response.ContentLength64 = length;
	}

	internal static void SetStatusCode(HttpListenerResponse response, int statusCode)
	{
		response.StatusCode = statusCode;
	}

	internal static Task<HttpListenerContext> GetNextContextAsync(HttpListener listener)
	{
		return listener.GetContextAsync();
	}

	internal static HttpListenerRequest GetContextRequest(HttpListenerContext context)
	{
		return context.Request;
	}

	internal static string GetRequestMethod(HttpListenerRequest request)
	{
		return request.HttpMethod;
	}

	internal static bool IsSameText(string first, string second)
	{
		return first == second;
	}

	internal static IPEndPoint GetRemoteEndPoint(HttpListenerRequest request)
	{
		return request.RemoteEndPoint;
	}

	internal static string ToStringValue(object value)
	{
		return value.ToString();
	}

	internal static Encoding GetUtf8Encoding()
	{
		return Encoding.UTF8;
	}

	internal static byte[] EncodeText(Encoding encoding, string text)
	{
		return encoding.GetBytes(text);
	}

	internal static Stream GetOutputStream(HttpListenerResponse response)
	{
		return response.OutputStream;
	}

	internal static Task WriteStreamAsync(Stream stream, byte[] buffer, int offset, int count)
	{
		return stream.WriteAsync(buffer, offset, count);
	}
}
