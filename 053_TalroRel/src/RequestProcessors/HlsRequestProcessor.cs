/*
 * Serves HTTP Live Streaming requests for one video channel, and the last path segment of the URL
 * decides whether a call opens a session, fetches a playlist or fetches a transport segment. An
 * opening call carries channel, archive and stream parameters. It creates a worker in
 * HlsWorkersCache under a fresh session GUID and answers with a playlist file name built from that
 * GUID. Later playlist and segment calls parse that GUID back out of their file names to reach the
 * same worker. ParseInputParameters must run before any Response method, because it sets the
 * request type and session id that those methods check and use. Parse failures and any exception
 * end in SetErrorStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using TalroRel.Hls;
using TalroRel.RequestProcessors;

namespace TalroRel.RequestProcessors
{
    [RawRequestProcessorRegInfo(
        RequestName = "hls",
        RequestProcessorType = typeof(HlsRequestProcessor)
    )]
    internal class HlsRequestProcessor : CommonVideoChannelRequestProcessor
    {
        private readonly IArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        private readonly GatewayRtChannelProvider _gatewayRtChannelProvider;
        private readonly HlsLogger _hlsLogger = new HlsLogger();
        /// <summary>
        /// Segment file name from the URL with any "&amp;..." tail removed but its ".ts" suffix
        /// kept; it is the key the worker is asked for.
        /// </summary>
        private string _transportStreamName;
        /// <summary>
        /// Until ParseInputParameters picks the real type this holds PlayList, the enum's first
        /// member and so its default, so any prefix built before parsing shows PlayList.
        /// </summary>
        private RequestTypes _requestTypes;

        /// <summary>
        /// Per-instance id used only in the log prefix and in exception logs, so that all entries
        /// of one request can be tied together.
        /// </summary>
        private readonly Guid _requestId = Guid.NewGuid();

        /// <summary>
        /// Guid.Empty means no session yet; SetHlsSesionId fills it once and GetPlayListName
        /// refuses the empty value.
        /// </summary>
        private Guid _hlsSessionId = Guid.Empty;
        /// <summary>
        /// Changed only by an opening request whose streamtype parameter equals "alternative";
        /// otherwise it keeps the enum default.
        /// </summary>
        private StreamTypes _streamType;
        /// <summary>
        /// True only when the query has is_ajax exactly equal to "true"; WriteResponse then adds a
        /// wildcard CORS header.
        /// </summary>
        private bool _isAjax;

        /// <summary>
        /// Stays null unless computerid parses as a GUID; it is used only in the ResponseAuth log
        /// line.
        /// </summary>
        private Guid? _computerid;

        /// <summary>
        /// For each request type this holds the file extension, used both to recognise URLs and to
        /// build playlist names, plus the content type and BOM-less UTF-8 encoding that
        /// WriteResponse sends. Auth has an empty extension because opening requests are recognised
        /// by matching none of the others.
        /// </summary>
        private readonly Dictionary<RequestTypes, RequestDescription> _requestDescriptions =
            new Dictionary<RequestTypes, RequestDescription>
            {
                {
                    RequestTypes.Auth, new RequestDescription
                    {
                        ContentType = "text/html", Extension = "",
                        ContentEncoding = new UTF8Encoding(false)
                    }
                },
                {
                    RequestTypes.PlayList, new RequestDescription
                    {
                        ContentType = "application/vnd.apple.mpegurl", Extension = ".m3u8",
                        ContentEncoding = new UTF8Encoding(false)
                    }
                },
                {
                    RequestTypes.TransportStream, new RequestDescription
                    {
                        ContentType = "video/MP2T", Extension = ".ts",
                        ContentEncoding = new UTF8Encoding(false)
                    }
                },
                {
                    RequestTypes.Info,
                    new RequestDescription
                    {
                        ContentType = "text/html",
                        Extension = ".info",
                        ContentEncoding = new UTF8Encoding(false)
                    }
                }
            };

        /// <summary>
        /// The archive receiver factory and the real-time channel provider are used only when
        /// handed on to the worker that ResponseAuth creates.
        /// </summary>
        public HlsRequestProcessor(IRequestValidator requestValidator, IAuthorizator authorizator,
            IArchiveFramesReceiverFabric archiveFramesReceiverFabric,
            IChannelsConfigReader channelsConfigReader,
            GatewayRtChannelProvider gatewayRtChannelProvider) : base(requestValidator, authorizator,
            channelsConfigReader)
        {
            _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
            _gatewayRtChannelProvider = gatewayRtChannelProvider;
        }

        public override void ProcessRequest()
        {
            try
            {
                // Set before parsing so that parse errors are logged with this request's id;
                // SetHlsSesionId refreshes it once a session id is known.
                _hlsLogger.LogPrefix = RequestProcessorPrefix;

                if (!ParseInputParameters())
                {
                    SetErrorStatus("Process input parametrs fail");
                    return;
                }

                // The body is closed before dispatch, and none of the handlers below read it.
                Request.InputStream.Close();

                switch (_requestTypes)
                {
                    case RequestTypes.Auth:
                        ResponseAuth();
                        break;
                    case RequestTypes.PlayList:
                        ResponsePlaylist();
                        break;
                    case RequestTypes.TransportStream:
                        ResponseTransportStream();
                        break;
                    default:
                        // Info requests parse successfully but end here, so they are logged as
                        // failures and get an error status.
                        throw new HlsException("Request not implemented");
                }
            }
            catch (Exception ex)
            {
                // Logged against the request id, since the session id may still be empty at this
                // point.
                HlsLogger.LogException(ex, "Process request RequestId " + _requestId.ToString("N").ToLowerInvariant());
                SetErrorStatus("Process request fail");
            }
        }

        private void ResponseAuth()
        {
            CheckRequestType(RequestTypes.Auth);

            // The opening branch of ParseInputParameters never sets a session id, so this fresh
            // GUID is the one that gets stored.
            SetHlsSesionId(Guid.NewGuid());

            _hlsLogger.LogInfo("Create new sesion id and gnerate play list name. Compute ID = {0}", _computerid);

            // The session GUID in "N" format is 32 lowercase hex digits, plus ".m3u8", giving 37
            // characters; this is the exact name that the playlist branch of ParseInputParameters
            // accepts later.
            var playListName = GetPlayListName(_hlsSessionId);

            var hlsWorkerParameters = new HlsWorkerParameters(playListName, RequestProcessorPrefix, CurrentUser,
                _streamType,
                _isArchiveMode, _isForward, _archiveSpeed, _archiveStartTime, false) { ChannelId = ChannelId };

            _hlsLogger.LogInfo("Create new worker with params {0}", hlsWorkerParameters.GetDebugStr());
            // The worker is stored in HlsWorkersCache under the session id and read back from
            // there; later playlist and segment requests reach it through the same cache using the
            // GUID in their file names.
            HlsWorkersCache.CrateHlsWorker(_archiveFramesReceiverFabric, _gatewayRtChannelProvider,
                hlsWorkerParameters, _hlsSessionId);

            var hlsWorker = HlsWorkersCache.GetHlsWorker(_hlsSessionId);

            var start = DateTime.UtcNow;

            // Waits on the worker with a limit of 60000 before answering; the elapsed time is
            // logged just below.
            hlsWorker.WaitFirstPortion(60000);

            _hlsLogger.DebugLogInfo("Wait portion: {0} ms", (DateTime.UtcNow - start).TotalMilliseconds);

            // The body is only the playlist name in BOM-less UTF-8; AutoFlush makes the writer
            // push the text into the MemoryStream before ToArray reads it.
            using (var stream = new MemoryStream())
            using (var sw = new StreamWriter(stream, new UTF8Encoding(false)) {AutoFlush = true})
            {
                sw.Write(playListName);
                WriteResponse(_requestTypes, stream.ToArray(), default);
            }
        }

        private void ResponsePlaylist()
        {
            CheckRequestType(RequestTypes.PlayList);

            // The session id here was parsed from the requested playlist file name.
            var hlsWorker = HlsWorkersCache.GetHlsWorker(_hlsSessionId);

            _hlsLogger.DebugLogInfo("Get play list");

            var playListName = GetPlayListName(_hlsSessionId);

            var dto = hlsWorker.GetHlsDataWithLifeTime(HlsWorker.HlsTypes.PlayList, playListName);
            // The lifetime sets the expiry; for example, a LifeTimeSeconds of 4 gives the current
            // UTC time plus 4 seconds.
            var expires = DateTime.UtcNow.AddSeconds(dto.LifeTimeSeconds);

            // With no data the method returns without writing a body and without setting an error
            // status.
            if (dto.Bytes == null)
                return;

            _hlsLogger.DebugLogInfo("Play list, expires{0}, name {1} bytes count {2}", expires, playListName,
                dto.Bytes.Length);

            // Decoding the playlist into text for the log happens only when deep logging is on.
            if (HlsLogger.NeedDeepLog)
            {
                var playList = new UTF8Encoding(false).GetString(dto.Bytes);
                _hlsLogger.DebugLogInfo(playList);
            }

            WriteResponse(_requestTypes, dto.Bytes, expires);
            // Called only after the bytes have been written, so an empty result never reaches it.
            dto.SetStartTicks(Environment.TickCount);
        }

        private void ResponseTransportStream()
        {
            CheckRequestType(RequestTypes.TransportStream);

            var hlsWorker = HlsWorkersCache.GetHlsWorker(_hlsSessionId);

            _hlsLogger.DebugLogInfo("Get transport segment");

            // The name still carries ".ts", and that full name is the key passed to the worker.
            var dto = hlsWorker.GetHlsDataWithLifeTime(HlsWorker.HlsTypes.TransportStream, _transportStreamName);
            var expires = DateTime.UtcNow.AddSeconds(dto.LifeTimeSeconds);

            if (dto.Bytes == null)
                return;

            _hlsLogger.DebugLogInfo("Transport Stream segment, expires{0}, name {1} bytes count {2}", expires,
                _transportStreamName,
                dto.Bytes.Length);

            WriteResponse(_requestTypes, dto.Bytes, expires);
            // The same post-write step as for playlists, reached only when bytes were sent.
            dto.SetStartTicks(Environment.TickCount);
        }

        /// <summary>
        /// Only the first non-empty id sticks; later calls keep it and only refresh the log prefix,
        /// which embeds the session id.
        /// </summary>
        private void SetHlsSesionId(Guid newHlsSesionId)
        {
            if (_hlsSessionId == Guid.Empty)
                _hlsSessionId = newHlsSesionId;

            _hlsLogger.LogPrefix = RequestProcessorPrefix;
        }

        private string GetPlayListName(Guid hlsSesionId)
        {
            // Rejects Guid.Empty so that no playlist name is built before a session exists.
            if (hlsSesionId == Guid.Empty)
                throw new HlsException("Generate play list error - invalid hls session id, empty");

            return hlsSesionId.ToString("N").ToLowerInvariant() +
                   _requestDescriptions[RequestTypes.PlayList].Extension;
        }

        private void CheckRequestType(RequestTypes requestTypes)
        {
            if (requestTypes != _requestTypes)
                throw new HlsException(string.Format("Invalid request type: {0} != {1}", _requestTypes, requestTypes));
        }

        private bool ParseInputParameters()
        {
            // Lowercased so that extension matching and GUID parsing ignore case. The file name is
            // the text after the last "/", or the whole URL when there is none, because
            // LastIndexOf gives -1 and adding 1 gives 0.
            var url = Request.RawUrl.ToLowerInvariant();

            var urlFileName = url.Substring(url.LastIndexOf("/", StringComparison.InvariantCultureIgnoreCase) + 1);
            _isAjax = ParseValues.ContainsKey("is_ajax") && ParseValues["is_ajax"] == "true";

            // The type is decided by which extension the name contains, checked in the order
            // .m3u8, .ts, .info; anything else is treated as an opening request.
            if (urlFileName.Contains(_requestDescriptions[RequestTypes.PlayList].Extension))
            {
                _requestTypes = RequestTypes.PlayList;

                var urlFileNameNoExtension = urlFileName;

                // Everything from the last "&" on is dropped; an "&" at position 0 would leave
                // nothing and is rejected.
                if (urlFileNameNoExtension.Contains("&"))
                {
                    var sepIndex = urlFileNameNoExtension.LastIndexOf("&", StringComparison.InvariantCultureIgnoreCase);
                    if (sepIndex <= 0) throw new HlsException("invalid input parametr m3u8 0");
                    urlFileNameNoExtension = urlFileNameNoExtension.Substring(0, sepIndex);
                }

                // The length must be 37: 32 hex digits plus ".m3u8". For example, "<32
                // hex>.m3u8&is_ajax=true" is cut at "&" to 37 characters and passes.
                if (urlFileNameNoExtension.Length !=
                    (Guid.NewGuid().ToString("N") + _requestDescriptions[RequestTypes.PlayList].Extension).Length)
                    throw new HlsException("invalid input parametr m3u8 1");

                var extIndex = urlFileNameNoExtension.LastIndexOf(".", StringComparison.InvariantCultureIgnoreCase);
                if (extIndex <= 0) throw new HlsException("invalid input parametr m3u8 2");

                // The part before the last "." must parse as the session GUID.
                if (!Guid.TryParse(urlFileNameNoExtension.Substring(0, extIndex), out var parseSesion))
                    throw new HlsException("invalid input parametr m3u8 3");

                SetHlsSesionId(parseSesion);
            }
            else if (urlFileName.Contains(_requestDescriptions[RequestTypes.TransportStream].Extension))
            {
                _requestTypes = RequestTypes.TransportStream;
                _transportStreamName = urlFileName;

                // Unlike the playlist case, an "&" at position 0 is left in place and the GUID
                // parse below then fails.
                if (_transportStreamName.Contains("&"))
                {
                    var sepIndex = _transportStreamName.LastIndexOf("&", StringComparison.InvariantCultureIgnoreCase);
                    if (sepIndex > 0)
                        _transportStreamName = _transportStreamName.Substring(0, sepIndex);
                }


                // Only the first 32 characters are taken as the GUID. A shorter name makes
                // Substring throw, and the catch in ProcessRequest turns that into an error
                // status.
                if (!Guid.TryParse(_transportStreamName.Substring(0, 32), out var parseSesion))
                    throw new HlsException("invalid input parametr ts 0");

                SetHlsSesionId(parseSesion);
            }
            else if (urlFileName.Contains(_requestDescriptions[RequestTypes.Info].Extension))
            {
                _requestTypes = RequestTypes.Info;

                var urlFileNameNoExtension = urlFileName;

                // Info names must be followed by an "&"; without one, or with one at position 0,
                // parsing fails.
                var sepIndex = urlFileNameNoExtension.LastIndexOf("&", StringComparison.InvariantCultureIgnoreCase);
                if (sepIndex <= 0) throw new HlsException("invalid input parametr inf 0");
                urlFileNameNoExtension = urlFileNameNoExtension.Substring(0, sepIndex);

                // The same 37-character rule applies, since ".info" is also five characters long.
                if (urlFileNameNoExtension.Length !=
                    (Guid.NewGuid().ToString("N") + _requestDescriptions[RequestTypes.Info].Extension).Length)
                    throw new HlsException("invalid input parametr inf 1");

                var extIndex = urlFileNameNoExtension.LastIndexOf(".", StringComparison.InvariantCultureIgnoreCase);
                if (extIndex <= 0) throw new HlsException("invalid input parametr inf 2");

                if (!Guid.TryParse(urlFileNameNoExtension.Substring(0, extIndex), out var parseSesion))
                    throw new HlsException("invalid input parametr inf 3");

                SetHlsSesionId(parseSesion);
            }
            else
            {
                // Opening requests carry channel and mode parameters instead of a file name; any
                // base-class step that returns false makes ProcessRequest set an error status.
                _requestTypes = RequestTypes.Auth;

                if (!ParseChannelId()) return false;
                if (!ParseChannelGroupId()) return false;
                ParseArchiveMode();
                ParseSound();

                // Archive parameters are read and checked only in archive mode.
                if (_isArchiveMode && !ParseArchiveParams())
                    return false;

                // Access is checked once the channel and mode are known and before ResponseAuth
                // creates any worker.
                if (!CheckAccess()) return false;

                if (ParseValues.ContainsKey("streamtype") &&
                    string.Compare(ParseValues["streamtype"], "alternative", StringComparison.InvariantCultureIgnoreCase) == 0)
                    _streamType = StreamTypes.Alternative;

                ParseOptionalComputerId();
            }

            return true;
        }

        private void ParseOptionalComputerId()
        {
            // A missing or malformed computerid is ignored and leaves the field null.
            if (ParseValues.TryGetValue("computerid", out var val) && Guid.TryParse(val, out var computerid))
                _computerid = computerid;
        }

        private void WriteResponse(RequestTypes requestTypes, byte[] bytes, DateTime? expiresUtc = null)
        {
            // The wildcard origin lets browser scripts served from other origins read the
            // response.
            if (_isAjax)
                Response.Headers["Access-Control-Allow-Origin"] = "*";

            Response.AddHeader("Cache-Control", "no-cache");

            Response.ContentType = _requestDescriptions[requestTypes].ContentType;
            Response.ContentEncoding = _requestDescriptions[requestTypes].ContentEncoding;
            // The length is set before the write so that the body goes out with a fixed
            // Content-Length.
            Response.ContentLength64 = bytes.Length;
            Response.OutputStream.Write(bytes, 0, bytes.Length);
            _hlsLogger.DebugLogInfo("Sended byetes {0}, HTTP Method:{1}", bytes.Length, Request.HttpMethod);
        }

        /// <summary>
        /// Rebuilt on each read, so it shows the current request type and session id. The logger
        /// keeps the string assigned in ProcessRequest and refreshed by SetHlsSesionId.
        /// </summary>
        private string RequestProcessorPrefix => string.Format("RequestId {0}, RequestType{1}, HlsSessionId {2}",
            _requestId.ToString("N").ToLowerInvariant(),
            _requestTypes,
            _hlsSessionId.ToString("N").ToLowerInvariant()
        );

        private enum RequestTypes
        {
            PlayList,
            TransportStream,
            Auth,
            Info
        }

        private class RequestDescription
        {
            public string Extension;
            public string ContentType;
            public Encoding ContentEncoding;
        }
    }
}
