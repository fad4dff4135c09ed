/*
 * Performs a minimal HTTP GET over a raw TcpClient and returns the socket stream positioned at the
 * start of the response body. Callers set header and socket options through the properties, then
 * call GetResponseStream. That method builds the request text, connects, sends, reads the header
 * one byte at a time, checks for a 2xx status and captures Content-Type. The connection stays open
 * for the caller to read from, and DisconnectAndFreeResources closes it.
 */
namespace Gardalor.RealTimeFrameProviding;

using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

public class McHttpWebRequest
{
    public enum AuthorizationType
    {
        None,
        Basic
    }

    private AuthorizationType authorizationType = AuthorizationType.None;
    public AuthorizationType AuthType
    {
        get { return authorizationType; }
        set { authorizationType = value; }
    }

    private string login;
    public string Login
    {
        get { return login; }
        set { login = value; }
    }

    private string password;
    public string Password
    {
        get { return password; }
        set { password = value; }
    }

    private bool disableKeepAlive = false;
    public bool DisableKeepAlive
    {
        get { return disableKeepAlive; }
        set { disableKeepAlive = value; }
    }

    private string acceptContent = "*/*";
    public string AcceptContent
    {
        get { return acceptContent; }
        set { acceptContent = value; }
    }

    private bool disablePragmaNoCache = false;
    public bool DisablePragmaNoCache
    {
        get { return disablePragmaNoCache; }
        set { disablePragmaNoCache = value; }
    }

    private bool disableCacheControlNoCache  = false;
    public bool DisableCacheControlNoCache
    {
        get { return disableCacheControlNoCache; }
        set { disableCacheControlNoCache = value; }
    }

    /// <summary>
    /// Values are in milliseconds and are copied onto the TcpClient when GetResponseStream
    /// connects, so changing them later does not affect an open connection.
    /// </summary>
    private int receiveTimeout = 15000;
    public int ReceiveTimeout
    {
        get { return receiveTimeout; }
        set { receiveTimeout = value; }
    }
    private int sendTimeout = 15000;
    public int SendTimeout
    {
        get { return sendTimeout; }
        set { sendTimeout = value; }
    }

    private bool noDelay = false;
    public bool NoDelay
    {
        get { return noDelay; }
        set { noDelay = value; }
    }

    /// <summary>
    /// When null, the TcpClient keeps its own default buffer size.
    /// </summary>
    private int? receiveBufferSize = null;
    public int? ReceiveBufferSize
    {
        get { return receiveBufferSize; }
        set { receiveBufferSize = value; }
    }
    private int? sendBufferSize = null;
    public int? SendBufferSize
    {
        get { return sendBufferSize; }
        set { sendBufferSize = value; }
    }

    /// <summary>
    /// Filled by GetResponseStream when a 2xx response carries a Content-Type header; otherwise it
    /// keeps its previous value.
    /// </summary>
    private string contentType = null;
    public string ContentType
    {
        get { return contentType; }
        set { contentType = value; }
    }

    protected string requestUriString;
    /// <summary>
    /// GetResponseStream appends a literal 1 after this text, so the request line ends in HTTP/1.1.
    /// </summary>
    protected string httpProtocolNumber = "HTTP/1.";
    public McHttpWebRequest(string requestUriString)
    {
        this.requestUriString = requestUriString;
    }
    public McHttpWebRequest(string requestUriString, AuthorizationType authorizationType, string login, string password)
        : this(requestUriString)
    {
        this.authorizationType = authorizationType;
        this.login = login;
        this.password = password;
    }

    protected TcpClient tcpClientGet = null;
    protected NetworkStream dataStream = null; 
    
    public NetworkStream GetResponseStream()
    {
        if (string.IsNullOrEmpty(requestUriString))
            throw new Exception("Error in http response: requestUriString is empty");
        int indexHttp = requestUriString.ToLowerInvariant().IndexOf("http://");
        if (indexHttp < 0)
            throw new Exception("Error in http response: requestUriString doesn't contain http://");
        string addressAfterScheme = requestUriString.Substring(indexHttp + "http://".Length);
        string requestString = string.Empty;
        string host = string.Empty;
        int posSlash = addressAfterScheme.IndexOf("/");
        if (posSlash > 0)
        {
            host = addressAfterScheme.Substring(0, posSlash);
            requestString = addressAfterScheme.Substring(posSlash);
        }
        else
        {
            host = addressAfterScheme;
            requestString = "/";
        }
        if (string.IsNullOrEmpty(host))
            throw new Exception("requestUriString is incorrect");

        string request = string.Format("GET {0} {1}1\r\nUser-Agent: {2}\r\nHost: {3}\r\n", requestString, this.httpProtocolNumber, Gardalor.SDKCommon.UserAgent, host);
        if (!this.DisableKeepAlive)
            request += "Connection: Keep-Alive\r\n";
        request += string.Format("Accept: {0}\r\n", this.AcceptContent);
        if (!this.DisablePragmaNoCache)
            request += "Pragma: no-cache\r\n";
        if (!this.DisableCacheControlNoCache)
            request += "Cache-Control: no-cache\r\n";
        // With Basic, the header is left out only when both login and password are empty.
        // Otherwise the encoded login:password pair is sent; for example, a login with an empty
        // password still sends it.
        if (this.authorizationType != AuthorizationType.None)
            if (this.authorizationType == AuthorizationType.Basic)
                request += string.IsNullOrEmpty(Login) && string.IsNullOrEmpty(Password) ? "" : string.Format("Authorization: {0}\r\n", string.Format("Basic {0}", Gardalor.SDKCommon.Base64EncodeString(string.Format("{0}:{1}", this.Login, this.Password))));
        request += "\r\n";

        {
            this.tcpClientGet = new TcpClient();
            this.tcpClientGet.NoDelay = this.NoDelay;
            this.tcpClientGet.ReceiveTimeout = this.ReceiveTimeout;
            this.tcpClientGet.SendTimeout = this.SendTimeout;
            if (this.ReceiveBufferSize != null)
                this.tcpClientGet.ReceiveBufferSize = (int)this.ReceiveBufferSize;
            if (this.SendBufferSize != null)
                this.tcpClientGet.SendBufferSize = (int)this.SendBufferSize;
            // The port after a colon is used only if it parses as an integer. An empty or
            // non-numeric port, as in cam: or cam:abc, falls back to 80.
            string port = "80";
            int posDoubleDot = host.IndexOf(":");
            string hostName;
            if (posDoubleDot > 0)
            {
                hostName = host.Substring(0, posDoubleDot);
                if (posDoubleDot + 1 < host.Length)
                {
                    port = host.Substring(posDoubleDot + 1);
                    int test = 0;
                    if (!int.TryParse(port, out test))
                        port = "80";
                }
            }
            else
                hostName = host;

            // Connection and I/O failures propagate as exceptions. Because tcpClientGet is already
            // assigned, DisconnectAndFreeResources can still close it.
            this.tcpClientGet.Connect(hostName, int.Parse(port));
            dataStream = this.tcpClientGet.GetStream();
            byte[] byteRequest = Encoding.UTF8.GetBytes(request);
            dataStream.Write(byteRequest, 0, byteRequest.Length);
            // The header is read one byte per call so that no body bytes are consumed, and the
            // returned stream starts exactly at the body.
            byte[] buffer = new byte[4096];
            int offsetRead = 0;
            int offsetCounter = 0;
            while (dataStream.McRead(buffer, offsetRead, 1) > 0)
            {
                offsetCounter++;
                // From the fourth byte on, the whole buffer so far is decoded after each byte and
                // searched for the blank line that ends the header.
                if (offsetCounter > 3)
                {
                    string receivedHeader = Encoding.UTF8.GetString(buffer, 0, offsetCounter);
                    if (receivedHeader.IndexOf("\r\n\r\n") >= 0)
                    {
                        // This string holds the full header minus the final CRLFCRLF, not only the
                        // status line.
                        string fullFirstLine = receivedHeader.Substring(0, receivedHeader.Length - 4);
                        int posHttp = fullFirstLine.ToLowerInvariant().IndexOf("http");
                        if (posHttp >= 0 && posHttp < (fullFirstLine.Length - 2))
                        {
                            int posSpace = fullFirstLine.IndexOf(" ", posHttp + 1);
                            if (posSpace >= 0 && posSpace < (fullFirstLine.Length - 2))
                            {
                                // Everything after the first space following HTTP counts as status
                                // text, and only its first character is tested. For HTTP/1.1 200
                                // OK, that text is 200 OK plus the following headers; it starts
                                // with 2, so the check succeeds.
                                string responseNumber = fullFirstLine.Substring(posSpace + 1).Trim();
                                if(!string.IsNullOrEmpty(responseNumber))
                                    if (responseNumber.StartsWith("2"))
                                    {
                                        // The header name is matched case-insensitively. A line
                                        // Content-Type: image/jpeg leaves : image/jpeg after the
                                        // name, and the text after the colon, trimmed, becomes
                                        // image/jpeg.
                                        int posContentType = fullFirstLine.ToUpperInvariant().IndexOf("Content-Type".ToUpperInvariant());
                                        if (posContentType >= 0)
                                        {
                                            int posContentTypeEnd = receivedHeader.IndexOf("\r\n", posContentType + "Content-Type".Length);
                                                if (posContentTypeEnd >= 0)
                                                {
                                                    string contentType0 = fullFirstLine.Substring(posContentType + "Content-Type".Length, posContentTypeEnd - posContentType - "Content-Type".Length);
                                                    int posColon = contentType0.IndexOf(":");
                                                    if (posColon >= 0)
                                                    {
                                                        contentType0 = contentType0.Substring(posColon + ":".Length);
                                                        this.contentType = contentType0.Trim();
                                                    }
                                                }
                                        }
                                        return dataStream;
                                    }
                                    else
                                    {
                                        // For a non-2xx status, the exception message carries only
                                        // the status line, for example HTTP/1.1 404 Not Found : in
                                        // http response.
                                        if (fullFirstLine.IndexOf("\r\n") > 0)
                                            fullFirstLine = fullFirstLine.Substring(0, fullFirstLine.IndexOf("\r\n"));
                                        throw new System.Exception(fullFirstLine + " : in http response.");
                                    }
                            }
                        }
                        throw new System.Exception("Error in parsing http response.");
                    }
                }
                offsetRead++;
                // The buffer doubles from 4096 bytes when the write position nears its end. Once
                // it would exceed 2 MiB (1 << 21), the response is rejected, so headers of up to
                // about 2 MiB are accepted.
                if (offsetRead >= buffer.Length - 1)
                {
                    Array.Resize(ref buffer, buffer.Length * 2);
                    if (buffer.Length > (1 << 21))
                        throw new System.Exception("Wrong http response stream, can't find /r/n/r/n");
                }
            }
            // Reached when the stream ends before the blank line that ends the header arrives.
            throw new System.Exception("Unexpected error in http response");
        }
    }
    /// <summary>
    /// Closing the TcpClient also closes the NetworkStream obtained from it. A second call does
    /// nothing because the field is nulled.
    /// </summary>
    public void DisconnectAndFreeResources()
    {
        if (this.tcpClientGet != null)
        {
            this.tcpClientGet.Close();
            this.tcpClientGet = null;
        }
    }

}
