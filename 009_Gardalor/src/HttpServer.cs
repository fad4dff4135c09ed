/*
 * Serves static files from a "Web" folder under the base directory, answers cross-domain policy
 * requests, and relays live or archive media from a local HTTP endpoint into a result queue.
 * WebContentProcessor takes the part of the raw URL after "/web/" and unescapes it. It resolves
 * that path under the Web folder, rejects anything outside it, and streams the file through a
 * chunked writer from the platform services. CrossDomainPolicyProcessor returns
 * Web/crossdomain.xml when that file exists and a built-in policy otherwise. RawHttpDataWorker
 * builds a loopback query URL from channel parameters and credentials, reads frames on its own
 * thread, and enqueues them as WorkerResult items that consumers read through Results until Stop
 * sets the flag the loop checks.
 */
#region using

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using System.Net;
using System.Text;
using System.Threading;

using System.Web;

using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.RawProcessors;
using Gardalor.ClientServer.RawProcessors.Queues;
using Gardalor.Util;
#endregion

/// <summary>
/// The RequestName "web" is also read back at runtime by GetRequestProcessorRelativePath to locate
/// the file path in the URL, so changing it changes both routing and path extraction.
/// </summary>
[RawRequestProcessorRegInfo(NeedAuth = false, RequestName = "web", RequestProcessorType = typeof(WebContentProcessor))]
class WebContentProcessor : RequestProcessorBase
{
    /// <summary>
    /// Used only to get the stream writer factory that writes the file body to the response.
    /// </summary>
    private readonly PlatformServicesProvider _server;

    public WebContentProcessor(PlatformServicesProvider server)
    {
        _server = server;
    }

    /// <summary>
    /// Keys are lowercase extensions including the dot. An extension not listed here yields an
    /// empty content type, and then no caching headers are added.
    /// </summary>
    private static readonly Dictionary<string, string> contentTypes = new Dictionary<string, string>
    {
        { ".html", "text/html" },
        { ".htm", "text/html" },
        {".css", "text/css"},
        { ".xml", "application/xml" },
        { ".js", "text/javascript" },
        { ".png", "image/png" },
        { ".ico", "image/x-icon" },
        { ".swf", "application/x-shockwave-flash" },
        { ".xap", "application/x-silverlight-app" },
        { ".zip", "application/zip" },
    };

    /// <summary>
    /// Walks from the file's directory up through each parent and returns true if any of them
    /// equals basePath. For example, base /app/Web and file /app/Web/img/a.png match on the second
    /// step, and a file directly in Web matches on the first.
    /// </summary>
    static bool IsSubDirectory(string basePath, string absolutePath)
    {
        var dirinfo = new DirectoryInfo(basePath);
        var filedir = Path.GetDirectoryName(absolutePath);
        // A root path has no directory part, so it counts as outside the base.
        if (string.IsNullOrEmpty(filedir))
            return false;
        for (var dir = new DirectoryInfo(filedir); dir != null; dir = dir.Parent)
        {
            // This is exact string equality of FullName values, so both paths must be in the same
            // form for a match.
            if (dir.FullName == dirinfo.FullName)
                return true;
        }
        return false;
    }

    public override void ProcessRequest()
    {
        try
        {
            string shortname = GetRequestProcessorRelativePath();
            // Empty when the URL does not contain "/web/" or nothing follows it before a '?' or
            // '#'.
            if (string.IsNullOrEmpty(shortname))
            {
                this.SendEmptyResponseWithError();
                return;
            }
            // Unescaping comes before path resolution, so encoded separators and ".." segments are
            // resolved by GetFullPath and then judged by the subdirectory check rather than
            // slipping past it.
            shortname = Uri.UnescapeDataString(shortname);

            // GetFullPath collapses "..", so "css/../../x" resolves to a path beside Web, not
            // inside it. Path.Combine also drops the earlier parts if shortname is rooted. The
            // check on the next line catches both cases.
            string fname = Path.GetFullPath(Path.Combine(DirUtils.GetBaseDirectory(), "Web", shortname));
            bool isSubDir = IsSubDirectory(Path.Combine(DirUtils.GetBaseDirectory(), "Web"), fname);
            // A missing file and a path outside Web get the same empty error response, so the two
            // cases can't be told apart from outside.
            if (!File.Exists(fname) || !isSubDir)
            {
                this.SendEmptyResponseWithError();
                return;
            }
            else
            {
                // Downloads can be quite big, try to release web server resources as soon as possible.
                // The name (InputStream) can be misleading because HttpListenerRequest.Close() will attempt to read all the remaining bytes from the request and/or send an error response back.
                this.HttpListenerRequest.InputStream.Close();

                // Set long caching period
                string contentType = getContentType(fname);

                // Only files with a known type get the one-month caching headers.
                if (!string.IsNullOrEmpty(contentType))
                {
                    setLongPeriodCaching();
                }
                this.HttpListenerResponse.ContentType = contentType;

                //Chunked mode is not working with ASP.NET server
                this.HttpListenerResponse.SendChunked = false;

                // Each block goes through the ChunkedWriter. Its Write returns false when the
                // write is abandoned, which ends the response early without an error.
                using (ChunkedWriter compressor = _server.GetStreamWriterFactory().CreateChunkedWriter(this.HttpListenerResponse.OutputStream, 5, 0))
                {
                    // FileShare.ReadWrite lets the file be served while another process still has
                    // it open for writing.
                    using (FileStream  fileData = new System.IO.FileStream(fname, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                    {
                        const int blockSize = 256 * 1024;
                        var buffer = new byte[blockSize];
                        // The length is set to the full file size before any body bytes are
                        // written, because headers go out with the first write.
                        this.HttpListenerResponse.ContentLength64 = fileData.Length;
                        int readed;
                        // Read returns 0 only at end of file. The last block may be shorter than
                        // 256 KB, so the actual count is passed on rather than blockSize.
                        while ((readed = fileData.Read(buffer, 0, blockSize)) != 0)
                        {
                            if (!compressor.Write(buffer, 0, readed, true))
                            {
                                // Оборвано из-за закрытия сервера
                                return;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure, including a client that disconnects mid-download, is logged and
            // swallowed. No error response follows once streaming has begun.
            Logger.LogException(ex, "Ошибка при обработке /web/ по http");
        }
    }

    /// <summary>
    /// Expires is one month from now in RFC 1123 format ("R"), and Cache-Control private limits
    /// caching to the client.
    /// </summary>
    private void setLongPeriodCaching()
    {
        DateTime expirationDate = DateTime.UtcNow.AddMonths(1);
        string expStr = expirationDate.ToString("R");
        this.HttpListenerResponse.AddHeader("Cache-Control", "private");
        this.HttpListenerResponse.AddHeader("Expires", expStr);
    }


    /// <summary>
    /// Reads the registration attribute from the runtime type, with inheritance, to get the request
    /// name. For example, with RawUrl "/web/css/site.css?v=2" the search text is "/web/", start
    /// points just after it, end stops at '?', and the result is "css/site.css". With no attribute
    /// or no match the result is empty.
    /// </summary>
    private string GetRequestProcessorRelativePath()
    {
        string shortname = string.Empty;
        var attrs = this.GetType().GetCustomAttributes(typeof(RawRequestProcessorRegInfoAttribute), true);
        var regInfo =  attrs.FirstOrDefault() as RawRequestProcessorRegInfoAttribute;
        if (regInfo != null)
        {
            string requestName = regInfo.RequestName;
            requestName = "/" + requestName + "/";
            if (this.HttpListenerRequest.RawUrl.Contains(requestName))
            {
                int start = this.HttpListenerRequest.RawUrl.IndexOf(requestName, StringComparison.InvariantCultureIgnoreCase) + requestName.Length;
                // Cuts off the query string or fragment so only the file path remains.
                int end = this.HttpListenerRequest.RawUrl.IndexOfAny(new[] { '?', '#' }, start);
                if (end < 0)
                {
                    shortname = this.HttpListenerRequest.RawUrl.Substring(start);
                }
                else
                {
                    shortname = this.HttpListenerRequest.RawUrl.Substring(start, end - start);
                }
            }
        }
        return shortname;
    }

    /// <summary>
    /// The extension is lowercased so ".PNG" matches ".png". A path with no extension, or an
    /// unlisted one, returns an empty string.
    /// </summary>
    private static string getContentType(string path)
    {
        var contentType = "";
        var ext = Path.GetExtension(path);
        if (!string.IsNullOrEmpty(ext))
        {
            ext = ext.ToLowerInvariant();
            if (contentTypes.ContainsKey(ext))
            {
                contentType = contentTypes[ext];
            }
        }
        return contentType;
    }
}

[RawRequestProcessorRegInfo(NeedAuth = false, RequestName = "crossdomain.xml", RequestProcessorType = typeof(CrossDomainPolicyProcessor))]
public class CrossDomainPolicyProcessor : RequestProcessorBase
{
    /// <summary>
    /// Built-in default policy that allows access from any domain. It is used only when
    /// Web/crossdomain.xml is absent.
    /// </summary>
    private const string crossDomainPolicyXml =
@"<?xml version=""1.0""?><!DOCTYPE cross-domain-policy SYSTEM ""http://www.macromedia.com/xml/dtds/cross-domain-policy.dtd""><cross-domain-policy><allow-access-from domain=""*"" /></cross-domain-policy>";

    /// <summary>
    /// Virtual so a subclass can supply another default. A crossdomain.xml file on disk still takes
    /// precedence over it.
    /// </summary>
    protected virtual string GetPolicyXml()
    {
        return crossDomainPolicyXml;
    }

    public override void ProcessRequest()
    {
        try
        {
            this.HttpListenerRequest.InputStream.Close();
            HttpListenerResponse.ContentType = "application/xml";
            HttpListenerResponse.ContentEncoding = System.Text.Encoding.UTF8;
            byte[] contentBytes;
            // The file is read as text and re-encoded as UTF-8 so the bytes match the declared
            // ContentEncoding.
            string filename = Path.Combine(DirUtils.GetBaseDirectory(), "Web", "crossdomain.xml");
            if (File.Exists(filename))
            {
                string content = File.ReadAllText(filename);
                contentBytes = System.Text.Encoding.UTF8.GetBytes(content);
            }
            else
            {
                contentBytes = System.Text.Encoding.UTF8.GetBytes(GetPolicyXml());
            }
            // The length comes from the encoded bytes, not the character count, since multibyte
            // characters make them differ.
            HttpListenerResponse.ContentLength64 = contentBytes.Length;
            HttpListenerResponse.OutputStream.Write(contentBytes, 0, contentBytes.Length);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, "Ошибка при обработке crossdomain.xml по http");
        }
    }

}

/// <summary>
/// Pulls one channel's stream from the local server. Call Start to begin reading on a background
/// thread, consume WorkerResult items from Results, and call Stop to end. In live mode it
/// reconnects after each failure; in archive mode it makes one pass and then enqueues an end
/// marker.
/// </summary>
public class RawHttpDataWorker
{
    private readonly AuthInfo auth;
    private readonly Guid _queryId;
    private readonly Guid _channelId;
    private readonly bool _isArchive;
    private readonly string isforward;
    private readonly string speed;
    private readonly string starttime;
    private readonly string fps;
    private readonly string resolutionx;
    private readonly string resolutiony;
    private readonly string fullscreen;
    private readonly bool oneframeonly;
    private readonly string sound;
    private readonly string soundformat;
    private readonly bool isInfoChannel;
    private readonly string streamtype;
    private readonly string rawh264;

    /// <summary>
    /// Volatile because Stop writes it on the caller's thread while the worker thread reads it
    /// between frames and reconnects.
    /// </summary>
    private volatile bool _terminateFlag;
    /// <summary>
    /// Rebuilt by BuildTemplate at the start of each connection attempt.
    /// </summary>
    private string _targetUrl;
    /// <summary>
    /// When set, it is sent to the local server as the "RelayState" cookie on each request.
    /// </summary>
    private string _cookieStr;

    public IQueueReader<WorkerResult> Results
    {
        get { return _resultMessageQueue; }
    }

    public Guid ChannelId
    {
        get { return this._channelId; }
    }

    public bool IsArchive
    {
        get { return this._isArchive; }
    }

    public Guid QueryId
    {
        get { return this._queryId; }
    }

    /// <summary>
    /// The worker thread enqueues into this queue and consumers read it through Results.
    /// </summary>
    private readonly DataQueue<WorkerResult> _resultMessageQueue = new RawHttpDataWorkerResultQueue(5, false, false);

    public RawHttpDataWorker(AuthInfo auth, DataQueryChannelParams channelParams, string cookieStr = null)
    {
        this.auth = auth;

        // Обязательные параметры
        this._queryId = channelParams.QueryId;
        this._channelId = channelParams.ChannelId;
        this._isArchive = channelParams.IsArchive;

        // Опциональные параметры
        this.isforward = channelParams.isforward;
        this.speed = channelParams.speed;
        this.starttime = channelParams.starttime;

        // Параметры видео
        this.fps              = channelParams.fps;
        this.resolutionx      = channelParams.resolutionx;
        this.resolutiony      = channelParams.resolutiony;
        this.fullscreen       = channelParams.fullscreen;

        // Any value other than a parseable boolean leaves oneframeonly false.
        if (!bool.TryParse(channelParams.oneframeonly, out this.oneframeonly))
        {
            this.oneframeonly = false;
        }
        // Параметры звука
        this.sound            = channelParams.sound      ?? "";
        this.soundformat      = channelParams.soundformat ?? "";

        // A missing value is read as "false", so the channel is treated as video/sound unless it
        // says otherwise.
        if (!bool.TryParse(channelParams.isinfochannel ?? "false", out this.isInfoChannel))
        {
            this.isInfoChannel = false;
        }

        this.streamtype       = channelParams.streamtype;
        this.rawh264          = channelParams.rawh264;
        _cookieStr = cookieStr;
    }

    /// <summary>
    /// The channel-specific path comes first because it starts the query string with '?'; the
    /// credentials that follow are added with '&amp;'. Example result: loopback base +
    /// "/mobile?channelid=&lt;id&gt;&amp;mode=archive&amp;speed=2&amp;login=user&amp;usertype=&lt;type&gt;&amp;localrequest=true".
    /// </summary>
    private void BuildTemplate()
    {
        StringBuilder builder = new StringBuilder(getLoopBackUrl());
        if (isInfoChannel)
        {
            AppendInfoChannelPath(builder);
        }
        else
        {
            AppendVideoSoundPath(builder);
        }

        // Опции домена, обязательные для любого канала
        builder.Append(string.Format("&login={0}", HttpUtility.UrlEncode(auth.UserName)));
        string password = auth.Password;
        // The password parameter is left out entirely when it is blank or only whitespace.
        if (!string.IsNullOrWhiteSpace(password))
        {
            builder.Append(string.Format("&password={0}", HttpUtility.UrlEncode(password)));
        }
        builder.Append(string.Format("&usertype={0}", auth.UserType));

        builder.Append("&localrequest=true");

        _targetUrl = builder.ToString();
    }

    private void AppendInfoChannelPath(StringBuilder builder)
    {
        builder.Append(string.Format("/events?channelid={0}", _channelId));
    }

    private void AppendVideoSoundPath(StringBuilder builder)
    {
        // Only the exact lowercase string "true" selects the /video endpoint, and streamtype is
        // sent only there. Any other value uses /mobile.
        if (!string.IsNullOrEmpty(rawh264) && rawh264 == "true")
        {
            builder.Append(string.Format("/video?channelid={0}", _channelId));
            if (!string.IsNullOrWhiteSpace(streamtype))
            {
                builder.Append("&streamtype=" + HttpUtility.UrlEncode(streamtype));
            } 
        }
        else
        {
            builder.Append(string.Format("/mobile?channelid={0}", _channelId));
        }

        // isforward, speed and starttime are sent only for archive requests and are ignored in
        // live mode.
        if (_isArchive)
        {
            builder.Append("&mode=archive");
            if (!string.IsNullOrEmpty(isforward))
            {
                builder.Append("&isforward=" + HttpUtility.UrlEncode(isforward));
            }
            if (!string.IsNullOrEmpty(speed))
            {
                builder.Append("&speed=" + HttpUtility.UrlEncode(speed));
            }
            if (!string.IsNullOrEmpty(starttime))
            {
                builder.Append("&starttime=" + HttpUtility.UrlEncode(starttime));
            }
        }

        if (!string.IsNullOrEmpty(fps))
        {
            builder.Append("&fps=" + HttpUtility.UrlEncode(fps));
        }
        if (!string.IsNullOrEmpty(resolutionx))
        {
            builder.Append("&resolutionx=" + HttpUtility.UrlEncode(resolutionx));
        }
        if (!string.IsNullOrEmpty(resolutiony))
        {
            builder.Append("&resolutiony=" + HttpUtility.UrlEncode(resolutiony));
        }
        if (!string.IsNullOrEmpty(fullscreen))
        {
            builder.Append("&fullscreen=" + HttpUtility.UrlEncode(fullscreen));
        }
        if (oneframeonly)
        {
            // Appended as "True", since that is what bool.ToString produces.
            builder.Append("&oneframeonly=" + oneframeonly.ToString());
        }

        // The comparison is case-insensitive, so "ON" also enables sound. soundformat is sent only
        // when sound is on.
        if (sound.ToLowerInvariant() == "on")
        {
            builder.Append("&sound=on");
            if (soundformat.Length > 0)
            {
                builder.Append("&soundformat=");
                builder.Append(HttpUtility.UrlEncode(soundformat));
            }
        }
    }

    /// <summary>
    /// Each outer pass opens one connection and forwards frames until the stream ends, fails, or
    /// Stop is seen. Live mode waits one second and reconnects. Archive mode enqueues an end marker
    /// with isData false and returns. A oneframeonly or text/html return exits the method directly,
    /// so the finally blocks run but that end marker is not enqueued.
    /// </summary>
    private void ExecuteRequest()
    {
        while (!_terminateFlag)
        {
            try
            {
                BuildTemplate(); //формируем url для запроса к сервере дом
                // Инициация запроса к серверу домен
                var request = (HttpWebRequest)WebRequest.Create(_targetUrl);
                request.Method = "GET";
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                // With KeepAlive off, each reconnect opens a fresh connection instead of reusing
                // one that may have been broken.
                request.KeepAlive = false;
                request.SendChunked = false;

                if (!string.IsNullOrEmpty(_cookieStr))
                {
                    if (request.CookieContainer == null)
                    {
                        request.CookieContainer = new CookieContainer();
                    }
                    var cookie = new Cookie("RelayState", _cookieStr);
                    // The cookie is bound to the target URL so the container attaches it to this
                    // request.
                    request.CookieContainer.Add(new Uri(_targetUrl), cookie);
                }
                // Выключаем проксирование
                request.Proxy = null;
                // Не собираем накопленные пакеты, а отправляем сразу же (чтобы потоковое видео выходило без подвисаний)
                request.ServicePoint.UseNagleAlgorithm = false;

                try
                {
                    // GetResponse throws WebException on an error status. That is caught below,
                    // and live mode then retries after the pause.
                    Stream dataStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
                    try
                    {
                        FrameStreamReader reader = new FrameStreamReader(dataStream);
                        ReusableArray<byte> mess;
                        // Next returns null at end of stream. The terminate flag is checked only
                        // between frames, so Stop takes effect after the current read returns or
                        // times out after 60 s.
                        while (!_terminateFlag && (mess = ((IFrameSource)reader).Next()) != null)
                        {
                            // Non-HTML parts are forwarded as frames. A text/html part ends an
                            // archive pass with an isData true marker and is skipped in live mode.
                            if (reader.ContentType != "text/html")
                            {
                                SendMessageIntoWorker(mess, reader);
                                if (oneframeonly)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                if (reader.ContentType == "text/html" && IsArchive)
                                {
                                    var resultMessage = new WorkerResult
                                    {
                                        IsArchive =  IsArchive,
                                        QueryId =  QueryId,
                                        isData =  true,
                                        timestamp =  DateTime.UtcNow
                                    };
                                    _resultMessageQueue.Enqueue(resultMessage);
                                    return;
                                }
                            }
                        }
                    }
                    catch (IOException)
                    {
                        //Ignore
                    }
                    catch (WebException)
                    {
                        //Ignore
                    }
                    catch (ThreadAbortException)
                    {
                        //Ignore
                    }
                    catch (ThreadInterruptedException)
                    {
                        //Ignore
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex, "dfgsddffgdfdfidfgkfgkdfdfl");
                    }
                }
                catch (IOException)
                {
                    //Ignore
                }
                catch (WebException)
                {
                    //Ignore
                }
                catch (ThreadAbortException)
                {
                    //Ignore
                }
                catch (ThreadInterruptedException)
                {
                    //Ignore
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, "sddffgdfdfidfgkfgkdfdfl");
                }
                finally
                {
                    // Aborting in every case, including the early returns, releases the connection
                    // before the next pass.
                    request.Abort();
                }
            }
            catch(IOException)
            {
                //Ignore
            }
            catch (WebException)
            {
                //Ignore
            }
            catch (ThreadAbortException)
            {
                //Ignore
            }
            catch (ThreadInterruptedException)
            {
                //Ignore
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "dfidfgkfgkdfdfl");
            }
            finally
            {
                // The pause applies only to live mode when not terminating, so reconnects happen
                // at most about once a second.
                if (!_terminateFlag && !IsArchive)
                {
                    //Если мы в режиме лайва - пробуем переподнять запрос
                    Thread.Sleep(1000);
                }
            }

            // Reached after the archive stream ends or fails, so consumers always learn the pass
            // is over, with isData false.
            if (IsArchive)
            {
                var resultMessage = new WorkerResult
                {
                    IsArchive = IsArchive,
                    QueryId = this.QueryId,
                    isData = false,
                    timestamp = DateTime.UtcNow
                };
                _resultMessageQueue.Enqueue(resultMessage);
                return;
            }
        }
    }

    private void SendMessageIntoWorker(ReusableArray<byte> data, FrameStreamReader responseReader)
    {
        // MessageType carries the part's content type, which WorkerResult's IsVideo, IsAudio and
        // IsKeyFrame later test.
        WorkerResult message = new WorkerResult
        {
            data = data,
            IsArchive = IsArchive,
            QueryId = QueryId,
            MessageType = responseReader.ContentType,
            timestamp = GetDateTimeFromMessage(responseReader)
        };
        _resultMessageQueue.Enqueue(message);
    }

    /// <summary>
    /// Prefers DateTimeBinary, a long in DateTime.ToBinary form, then DateTimeUtc in "dd.MM.yyyy
    /// H:mm:ss" read as UTC. If neither is present or parsing fails, it logs the error and uses the
    /// current UTC time.
    /// </summary>
    private static DateTime GetDateTimeFromMessage(FrameStreamReader responseReader)
    {
        DateTime when = DateTime.UtcNow;
        var success = false;

        if (!string.IsNullOrEmpty(responseReader.DateTimeBinary))
        {
            try
            {
                when = DateTime.FromBinary(long.Parse(responseReader.DateTimeBinary));
                success = true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "sdfdidffdgmdfmdf");
            }
        }
        else if (!string.IsNullOrEmpty(responseReader.DateTimeUtc))
        {
            try
            {
                when = DateTime.ParseExact(responseReader.DateTimeUtc, "dd.MM.yyyy H:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                success = true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "idffdgmdfmdf");
            }
        }

        if (!success)
        {
            when = DateTime.UtcNow;
        }

        return when;
    }

    private string getLoopBackUrl()
    {
        // Resolves the internal web URL for the loopback address, so the worker always queries the
        // server on this machine.
        return ServerContext.GetGatewayResolver().GetInternalWebUrlBasedOnBindingAddress(IPAddress.Loopback.ToString());
    }

    public void Start()
    {
        // The thread name carries the query id, channel id and mode to help tell workers apart in
        // diagnostics.
        ThreadUtils.StartThread(ExecuteRequest, string.Format("RawHttpDataWorker. queryId={0}, channelId={1}, isArchive={2}", QueryId, ChannelId, IsArchive));
    }

    public void Stop()
    {
        // This only sets the flag; an in-flight read is not interrupted, and the loop exits at its
        // next check.
        _terminateFlag = true;
    }

    /// <summary>
    /// For frames, data and MessageType are set and isData is null. Archive end markers carry no
    /// data and set isData: true after a text/html part, false after the stream ends.
    /// </summary>
    public class WorkerResult
    {
        public ReusableArray<byte> data;
        public bool IsArchive;
        public Guid QueryId;
        public string MessageType;
        public bool? isData;
        public DateTime timestamp;

        public bool IsKeyFrame()
        {
            // The "image/jpeg" test here is case-sensitive, unlike IsJpeg. Any type containing
            // "I-frame" also counts as a key frame.
            return MessageType != null && (MessageType == "image/jpeg" || MessageType.Contains("I-frame"));
        }

        public bool IsAudio()
        {
            return MessageType != null && MessageType.ToLowerInvariant().Contains("audio");
        }

        public bool IsJpeg()
        {
            return MessageType != null && MessageType.ToLowerInvariant() == "image/jpeg";
        }

        public bool IsVideo()
        {
            // JPEG frames count as video as well as types containing "video".
            return MessageType != null && (MessageType.ToLowerInvariant().Contains("video") || IsJpeg());
        }

        public bool IsMediaContent()
        {
            // Equivalent to IsAudio() or IsVideo(), evaluated inline.
            return MessageType != null && (MessageType.ToLowerInvariant().Contains("audio") || MessageType.ToLowerInvariant().Contains("video") || MessageType.ToLowerInvariant() == "image/jpeg");
        }
    }
}
