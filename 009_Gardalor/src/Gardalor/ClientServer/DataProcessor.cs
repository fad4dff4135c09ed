/*
 * Handles authenticated "data" requests for a client session identified by a GUID in the query
 * string, using two kinds of request. A request without "update" registers the session in a static
 * table shared by all processor instances. It then holds a chunked response open, polling that
 * session's workers in turn for frames and sending a keep-alive packet after 2.5 s without output.
 * A request with "update" reads a DataQueryParams XML body and starts or stops workers so that the
 * session's list matches the requested query ids. Updates are ignored until the streaming request
 * has registered the session, and the streaming request's cleanup removes the session and stops
 * its workers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Gardalor.ClientServer;
using Gardalor.ClientServer.RawProcessors;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using System.Net;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using System.Xml;

namespace Gardalor.ClientServer {
	namespace RawProcessors {

        /// <summary>
        /// класс описывает по какому каналу запрашивать и какие з архива
        /// </summary>
        [System.Serializable()]
        public class DataQueryChannelParams
        {
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public Guid QueryId
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public Guid ChannelId
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public bool IsArchive
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string isforward
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string speed
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string starttime
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string fps
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string resolutionx
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string resolutiony
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string fullscreen
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string oneframeonly
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string rawh264
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string streamtype
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string sound
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string soundformat
            {
                get;
                set;
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string isinfochannel
            {
                get;
                set;
            }
        }

        /// <summary>
        /// класс для запроса данных клиентом
        /// </summary>
        [System.Serializable()]
        public class DataQueryParams {
            
            [System.Xml.Serialization.XmlArrayAttribute()]
            public List<DataQueryChannelParams> QueryCameras {
                get {
                    return this._queryCameras;
                }
                set {
                    this._queryCameras = value;
                }
            }

            private List<DataQueryChannelParams> _queryCameras = new List<DataQueryChannelParams>();

        }
    }
}

/// <summary>
/// Модули обработки запросов с именем "data"
/// </summary>
[RawRequestProcessorRegInfo(NeedAuth = true, RequestName = "data", RequestProcessorType = typeof(DataRequestProcessor))]
class DataRequestProcessor : RequestProcessorBase {

    /// <summary>
    /// Read once in the constructor from the settings cache; it may be null, in which case the
    /// gateway check in ProcessRequest is skipped.
    /// </summary>
    private readonly ServerSettings _serverSettings;

    private readonly PlatformServicesProvider _platformServicesProvider;
    /// <summary>
    /// Tick count of the last send-buffer size check; it starts at construction time, so the first
    /// refresh comes only after 5000 ms.
    /// </summary>
    private int lastTouched = Environment.TickCount;
    /// <summary>
    /// Largest slice written per call in SendFrameToSocket; it starts at 0 and is reused across
    /// frames.
    /// </summary>
    private int _maxdatasizeforpacket;
    //ID сессии
    private Guid _channelsSessionId = Guid.Empty;
    
    /// <summary>
    /// ID сессии
    /// </summary>
    public Guid SessionId {
        get { return _channelsSessionId; }
        set { _channelsSessionId = value; }
    }

    public  DataRequestProcessor(PlatformServicesProvider platformServicesProvider, IServerSettingsCache serverSettingsCache) {
        _platformServicesProvider = platformServicesProvider;
        _serverSettings = serverSettingsCache.GetCachedServerSettings();
    }

    protected override void SetNoCacheHeaders() {
        // Chunked transfer is only enabled for HTTP/1.1 or later, since HTTP/1.0 has no chunked
        // encoding.
        if (GetRequest().ProtocolVersion >= new Version(1, 1)) {
            GetResponse().SendChunked = true;
        }
        // These headers and an Expires date in the past keep proxies and browsers from caching the
        // live stream.
        GetResponse().AddHeader("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
        GetResponse().AddHeader("Pragma", "no-cache");
		GetResponse().AddHeader("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");
    }

    /// <summary>
    /// Builds the "End of archive" notice: a data header giving the byte length of the UTF-8 XML
    /// body, followed directly by that body.
    /// </summary>
    byte[] CreateMoveNextPacket() {
        string xml = CreateXmlHeader("End of archive");
        var content = Encoding.UTF8.GetBytes(xml);
        var header = CreateDataHeader("text/html", content.Length, DateTime.UtcNow);
        byte[] packet = new byte[header.Length + content.Length];
        System.Buffer.BlockCopy(header, 0, packet, 0, header.Length);
        System.Buffer.BlockCopy(content, 0, packet, header.Length, content.Length);
        return packet;
    }
    /// <summary>
    /// Same layout as CreateMoveNextPacket, with the text "Archive read error".
    /// </summary>
    byte[] CreateReadErrorPacket() {
        string xml = CreateXmlHeader("Archive read error");
        var content = Encoding.UTF8.GetBytes(xml);
        var header = CreateDataHeader("text/html", content.Length, DateTime.UtcNow);
        byte[] packet = new byte[header.Length + content.Length];
        System.Buffer.BlockCopy(header, 0, packet, 0, header.Length);
        System.Buffer.BlockCopy(content, 0, packet, header.Length, content.Length);
        return packet;
    }

	public override void ProcessRequest() {
        try {
            // When the gateway is forbidden in server settings, the request is answered with 403
            // before any session lookup.
            if (_serverSettings != null && _serverSettings.GatewaySettings.ForbidGateway) {
                HttpHelper.SendWebErrorMessage(GetContext().Response, HttpStatusCode.Forbidden, "TalroRel is forbidden");    
                return;
            }
            var guid = GetChannelsSessionId();
            // GetChannelsSessionId has already sent a 400 response in this case.
            if (guid == Guid.Empty) {
                return ;
            }

            string update = "";
            if (GetQueryString().ContainsKey("update")) {
                update = GetQueryString()["update"];
            }

            // A missing or empty "update" parameter means this request opens the stream; any other
            // value means it changes the query list.
            if (String.IsNullOrEmpty(update)) {

                OnCreate(guid);

            } 
            else {
                OnUpdate(guid);
            }
        }
        catch (Exception ex) {
            Logger.LogException(ex, "Error processing /data request");
        }
        finally {
            // Runs after OnCreate returns for any reason, such as a failed write or an exception.
            // It stops every worker of the session and drops the entry, so the same session id can
            // be created again.
            lock (_cmsSessionChannels) {
                if (SessionId != Guid.Empty && _cmsSessionChannels.ContainsKey(SessionId)) {
                    foreach (var channel in _cmsSessionChannels[SessionId]) {
                        if (channel != null) {
                            channel.Stop();
                        }
                    }
                    _cmsSessionChannels.Remove(SessionId);
                }
            }
        }
	}

    /// <summary>
    /// Returns Guid.Empty after sending 400 when "session" is missing, not a GUID, or the all-zero
    /// GUID, so the caller only needs one check.
    /// </summary>
    private Guid GetChannelsSessionId() {
        string sessionId = "";
        if (GetQueryString().ContainsKey("session")) {
            sessionId = GetQueryString()["session"];
        }

        if (String.IsNullOrEmpty(sessionId)) {
            RespondBadRequest("parameter session not defined");
            return Guid.Empty;
        }
        Guid guid;
        if (!Guid.TryParse(sessionId, out guid) || guid == Guid.Empty) {
            RespondBadRequest("parameter session incorrect");
            return Guid.Empty;
        }
        return guid;
    }

    private void OnCreate(Guid guid) {
        // The check and the insert are under one lock, so two concurrent create requests for the
        // same id cannot both register it.
        lock (_cmsSessionChannels) {
            if (_cmsSessionChannels.ContainsKey(guid)) {
                RespondBadRequest("parameter session already exists on serever");
                return;
            }

            this.SessionId = guid;
            _cmsSessionChannels.Add(this.SessionId, new List<RawHttpDataWorker>());
        }

        // The create request carries no body, so the input side is closed before the long-running
        // write loop starts.
        this.GetRequest().InputStream.Close();

        using (var clientStream = _platformServicesProvider.GetStreamWriterFactory().CreateChunkedWriter(this.GetResponse().OutputStream, 3, 0)) {
            byte[] zeros = this.GetKeepAlivePacket();
            // An initial keep-alive is written first; a failed write means the client has gone,
            // and returning lets ProcessRequest's finally clean up the session.
            if (!clientStream.Write(zeros, 0, zeros.Length, false)) {
                return;
            }

            var lastWrite = Environment.TickCount;
            var queueIndex = 0;

            // The loop has no exit condition of its own; it ends only when a write fails or an
            // exception is thrown.
            while (true) {

                bool written = false;

                var result = this.DequeueQueue(ref queueIndex);

                if (result != null) {
                    if (!this.SendFrame(result, clientStream)) {
                        return;
                    }

                    written = true;
                    lastWrite = Environment.TickCount;
                }

                // If nothing has been sent for 2500 ms, a keep-alive packet is written so the
                // connection is not seen as idle.
                if (RateLimiter.HasTimePassed(lastWrite, 2500)) {
                    if (!clientStream.Write(zeros, 0, zeros.Length, false)) {
                        return;
                    }

                    written = true;
                    lastWrite = Environment.TickCount;
                }

                // Sleeps 10 ms only when this pass wrote nothing, avoiding a busy spin while still
                // draining ready frames back to back.
                if (!written) {
                    Thread.Sleep(10);
                }
            }
        }
    }

    /// <summary>
    /// Отправить кадр
    /// </summary>
    /// <param name="archiveChannel"></param>
    /// <param name="clientStream"></param>
    private bool SendFrame(RawHttpDataWorker.WorkerResult archiveChannel, ChunkedWriter clientStream) {
        // A null body means the result carried no bytes; it is skipped and reported as success, so
        // the stream stays open.
        var body = GetGardalorXmlHeader(archiveChannel);

        if (body == null) {
            return true;
        }

        if (!SendFrameToSocket(clientStream, body)) {
            return false;
        }

        return true;
    }

    private bool SendFrameToSocket(ChunkedWriter clientStream, byte[] body) {
        // Every 5000 ms the slice size is refreshed to a third of the socket send buffer. For
        // example, a 65536-byte buffer gives 21845-byte slices, so a 50000-byte body goes out as
        // 21845, 21845 and 6310 bytes.
        if (RateLimiter.Touch(ref lastTouched, 5000)) {
            this._maxdatasizeforpacket = (int)clientStream.GetSendBufferSize() / 3;
        }
        // If the limit is 4096 or less, including the initial 0, the whole body becomes one slice,
        // and that length is then kept as the limit for later frames.
        if (this._maxdatasizeforpacket <= 4096) {
            this._maxdatasizeforpacket = body.Length;
        }

        var x = 0;
        while (x < body.Length)
        {
            var remaning = body.Length - x;
            var xslice = (remaning < this._maxdatasizeforpacket ? remaning : this._maxdatasizeforpacket);
            if (!clientStream.Write(body, x, xslice, false)) {
                return false;
            }
            x += xslice;
        }
        return true;
    }

    /// <summary>
    /// Получение пакета данных
    /// </summary>
    private byte[] GetGardalorXmlHeader(RawHttpDataWorker.WorkerResult archiveChannel) {
        byte[] result = null;

        // A null isData marks an ordinary frame: a frame header tagged "archive" or "realtime" is
        // built for the payload length, and the payload slice is copied after it.
        if (!archiveChannel.isData.HasValue) {
            if (archiveChannel.data.Length > 0) {
                var xml = CreateFrameHeader(archiveChannel.MessageType, archiveChannel.IsArchive ? "archive" : "realtime", archiveChannel.data.Length, archiveChannel.timestamp, archiveChannel.QueryId);
                result = new byte[xml.Length + archiveChannel.data.Length];
                System.Buffer.BlockCopy(xml, 0, result, 0, xml.Length);
                System.Buffer.BlockCopy(archiveChannel.data.Data, archiveChannel.data.Offset, result, xml.Length, archiveChannel.data.Length);
            }
        }
        else if (archiveChannel.isData == true) {
            result = CreateMoveNextPacket();
            lock (_cmsSessionChannels) {
                if (SessionId != Guid.Empty && _cmsSessionChannels.ContainsKey(SessionId)) {
                    var worker = _cmsSessionChannels[SessionId].Find(w => w.QueryId == archiveChannel.QueryId);
                    if (worker != null) {
                        worker.Stop();
                    }
                }
            }
        }
        else {
            result = CreateReadErrorPacket();
            lock (_cmsSessionChannels) {
                if (SessionId != Guid.Empty && _cmsSessionChannels.ContainsKey(SessionId)) {
                    var worker = _cmsSessionChannels[SessionId].Find(w => w.QueryId == archiveChannel.QueryId);
                    if (worker != null) {
                        worker.Stop();
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Round-robin pick of the next ready result. The scan runs from index to the end, then wraps
    /// from 0 up to the old index. With 3 workers and index 2, worker 2 is checked, then 0 and 1.
    /// After a hit, index points past the worker that supplied it, so the next call starts with its
    /// neighbour.
    /// </summary>
    private RawHttpDataWorker.WorkerResult DequeueQueue(ref int index) {
        lock (_cmsSessionChannels) {
            // The indexer expects the session entry to exist; during OnCreate it does, because
            // only the finally block removes it.
            List<RawHttpDataWorker> queuegvs = _cmsSessionChannels[SessionId];
            if (queuegvs == null || queuegvs.Count<=0) {
                return null;
            }

            // The list can shrink through an update request between calls, so an index beyond
            // Count is reset. An index equal to Count makes the first scan empty, and the wrap
            // then covers the whole list.
            if (index > queuegvs.Count) {
                index = 0;
            }

            int x = index;

            var result = GetChannelResult(queuegvs, ref index, queuegvs.Count);
            if (result != null) {
                return result;
            }
            index = 0;
            result = GetChannelResult(queuegvs, ref index, x);
            return result;
        }
    }

    /// <summary>
    /// Checks workers from index up to, but not including, the given bound, and dequeues from the
    /// first one whose Results has data. Index is advanced past every worker checked.
    /// </summary>
    private static RawHttpDataWorker.WorkerResult GetChannelResult(List<RawHttpDataWorker> queuegvs, ref int index, int lenght) {
        while (index < lenght) {
            var gv = queuegvs[index++];
            if (gv.Results.HasData) {
                return gv.Results.Dequeue();
            }
        }
        return null;
    }
    private void OnUpdate(Guid guid) {
        using (var sr = new StreamReader(GetRequest().InputStream, Encoding.UTF8)) {
            var xmlser = new XmlSerializer(typeof(DataQueryParams));
            // The body must be a DataQueryParams XML document; a deserialization failure throws
            // and is logged by ProcessRequest.
            var qp = (DataQueryParams)xmlser.Deserialize(sr);
            if (qp == null || qp.QueryCameras == null) {
                return;
            }
            lock (_cmsSessionChannels) {

                // An update for a session with no open stream is ignored without a response body.
                if (!_cmsSessionChannels.ContainsKey(guid)) {
                    return;
                }

                var queuegvs = _cmsSessionChannels[guid];

                foreach (var newReqChannel in qp.QueryCameras) {
                    // Only QueryIds not already present get a worker. Newly added workers are in
                    // the list too, so a duplicate QueryId in one request still yields a single
                    // worker.
                    if (queuegvs.Find(f => f.QueryId == newReqChannel.QueryId) == null) {
                        //здесь нужно получить gorizontsessioncookie
                        System.Net.Cookie cookie = GetSessionCookie();
                        string cookieValue = null;
                        if (cookie!=null)
                            cookieValue = cookie.Value;


                        // Each worker gets the request's credentials, its channel parameters and
                        // the session cookie value, or null when there is no cookie.
                        RawHttpDataWorker gv = new RawHttpDataWorker(GetCredentials(), newReqChannel, cookieValue);
                        gv.Start();

                        queuegvs.Add(gv);
                    }
                }
                // Workers are collected first and removed afterwards, because removing from the
                // list inside its own foreach would throw.
                List<RawHttpDataWorker> workersToDrop = new List<RawHttpDataWorker>(); 
                foreach (RawHttpDataWorker worker in queuegvs) {
                    if (qp.QueryCameras.Find(q => q.QueryId == worker.QueryId) == null) {
                        workersToDrop.Add(worker);
                    }
                }
                foreach (RawHttpDataWorker worker in workersToDrop)
                {
                    worker.Stop();
                    _cmsSessionChannels[guid].Remove(worker);
                }
            }
        }
    }
    /// <summary>
    /// Static map from session id to its workers, shared by every request. Every access locks on
    /// this object, so the streaming loop and update requests see a consistent list.
    /// </summary>
    private static readonly Dictionary<Guid, List<RawHttpDataWorker>> _cmsSessionChannels = new Dictionary<Guid, List<RawHttpDataWorker>>();
}
