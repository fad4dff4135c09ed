using System;
using System.Net;
using System.IO;

namespace Gardalor
{
    /// <summary>
    /// Web error codes. Most values reuse System.Net.WebExceptionStatus numbers, so those numbers
    /// must stay as they are.
    /// </summary>
    public enum WebResponseStatus
    {


        /// <summary>
        /// <para>An unknown error occurred.</para>
        /// </summary>
        UnknownError = 0,


        /// <summary>
        /// <para>An Address resolution error occurred.</para>
        /// </summary>
        AddressResolutionError = (int)System.Net.WebExceptionStatus.NameResolutionFailure,


        /// <summary>
        /// <para>Unable to connect to a server.</para>
        /// </summary>
        ConnectionFailure = (int)System.Net.WebExceptionStatus.ConnectFailure,


        /// <summary>
        /// <para>The connection timed out.</para>
        /// </summary>
        Timeout = (int)System.Net.WebExceptionStatus.Timeout,


        /// <summary>
        /// <para>The connection was prematurely closed.</para>
        /// </summary>
        ConnectionClosed = (int)System.Net.WebExceptionStatus.ConnectionClosed,


        /// <summary>
        /// <para>An error occurred with a secure socket (</para>
        ///     <see cref='System.Net.HttpWebResponse'/>
        ///     <para> of 500-series).</para>
        /// </summary>
        SecureChannelFailure = (int)System.Net.WebExceptionStatus.SecureChannelFailure,


        /// <summary>
        /// <para>The send was canceled by the client calling </para>
        ///     <see cref='System.Net.HttpWebRequest.Abort'/>
        ///     <para>.</para>
        /// </summary>
        RequestCanceled = (int)System.Net.WebExceptionStatus.RequestCanceled,


        // HTTP errors.

        /// <summary>
        /// <para>The response status line returned by the server was incomplete.</para>
        /// </summary>
        MalformedResponse = (int)System.Net.WebExceptionStatus.ReceiveFailure,


        /// <summary>
        /// <para>An error occurred sending the Http request to the server.</para>
        /// </summary>
        SendFailure = (int)System.Net.WebExceptionStatus.SendFailure,


        /// <summary>
        /// <para>The server committed a protocol violation. Section=ResponseStatusLine</para>
        /// </summary>
        InvalidHttpStatusLine = (int)System.Net.WebExceptionStatus.MessageLengthLimitExceeded,


        /// <summary>
        /// <para>The server committed a protocol violation. Section=ResponseHeader</para>
        /// </summary>
        InvalidHttpResponseHeader = (int)System.Net.WebExceptionStatus.MessageLengthLimitExceeded + (int)HttpResponseStatus.InvalidHttpResponseHeader,


        /// <summary>
        /// <para>The request was redirected and no location was specified.</para>
        /// </summary>
        MissingRedirectLocation = (int)HttpResponseStatus.MissingRedirectLocation,
    }


    /// <summary>
    /// Offsets used to build some WebResponseStatus values; changing them changes those codes too.
    /// </summary>
    public enum HttpResponseStatus
    {
        InvalidHttpResponseHeader = 2,

        /// <summary>
        /// <para>The request was redirected and no location was specified.</para>
        /// </summary>
        MissingRedirectLocation = 20,

    }


    /// <summary>
    /// Response abstraction. GetBody reads the whole stream as text.
    /// </summary>
    public interface IWebResponse
    {
        Stream GetResponseStream();

        HttpStatusCode StatusCode { get; }

        /// <summary>
        /// Produces the html body from the stream.
        /// </summary>
        /// <returns> The Http body as string.</returns>
        String GetBody();
    }

    /// <summary>
    /// Request abstraction over HttpWebRequest-style members. Set the headers and ContentLength
    /// before calling GetRequestStream.
    /// </summary>
    public interface IWebRequest
    {
        String Method { get; set; }

        String ContentType { get; set; }

        long ContentLength { get; set; }

        bool KeepAlive { get; set; }

        bool AllowAutoRedirect { get; set; }

        String Accept { get; set; }

        String UserAgent { get; set; }

        bool PreAuthenticate { get; set; }

        ICredentials Credentials { get; set; }

        IWebResponse GetResponse();

        Stream GetRequestStream();

        void Abort();

        void Close();
    }
}
