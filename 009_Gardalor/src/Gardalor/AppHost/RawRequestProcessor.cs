using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using Gardalor.ClientServer.RawProcessors;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// A raw HTTP processor of a request that the dispatcher authenticated (NeedAuth): it has the request's
    /// validator, authorizator and channels, its query parameters (names without case) and the network client
    /// that it serves, and it answers errors as text. AfterConstruct sets up the response before
    /// ProcessRequest runs.
    /// </summary>
    public abstract class AuthenticatedRequestProcessor : RequestProcessorBase
    {
        private IMcLogger _logger;

        protected AuthenticatedRequestProcessor(IRequestValidator requestValidator, IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader)
        {
            RequestValidator = requestValidator;
            Authorizator = authorizator;
            ChannelsConfigReader = channelsConfigReader;
        }

        protected IRequestValidator RequestValidator { get; private set; }

        protected IAuthorizator Authorizator { get; private set; }

        protected IChannelsConfigReader ChannelsConfigReader { get; private set; }

        /// <summary>The network client being served (null when the request did not come through a NetworkServer).</summary>
        public NetworkClient Client { get; private set; }

        /// <summary>The machine's services.</summary>
        protected IPlatformServicesProvider PlatformServicesProvider
        {
            get { return (IPlatformServicesProvider)ServicesProvider.Instance.GetService(typeof(IPlatformServicesProvider)); }
        }

        /// <summary>The query parameters, names without case.</summary>
        protected Dictionary<string, string> ParseValues
        {
            get { return GetQueryString(); }
        }

        protected Dictionary<string, string> Params
        {
            get { return GetQueryString(); }
        }

        protected Dictionary<string, string> Parameters
        {
            get { return GetQueryString(); }
        }

        protected Dictionary<string, string> RequestParams
        {
            get { return GetQueryString(); }
        }

        protected Dictionary<string, string> ParsedQueryParams
        {
            get { return GetQueryString(); }
        }

        protected Dictionary<string, string> GetParameters()
        {
            return GetQueryString();
        }

        protected HttpListenerResponse Ctxt
        {
            get { return Response; }
        }

        protected HttpListenerResponse ResponseStream
        {
            get { return Response; }
        }

        protected HttpListenerRequest CtxRequest
        {
            get { return Request; }
        }

        protected IMcLogger ProcessorLogger
        {
            get { return _logger ?? (_logger = Logger.CreateLogger(GetType().Name)); }
        }

        protected override void _WriteCommonHeaders()
        {
            Client = NetworkClient.Find(GetContext());
            if (Client != null)
                Client.SetRequestHandler(this);
        }

        protected override void ConfigureResponse()
        {
            AfterConstruct();
        }

        /// <summary>Sets up the response (type, chunked transfer, headers) before the request is processed.</summary>
        protected virtual void AfterConstruct()
        {
        }

        public void Log(string info)
        {
            ProcessorLogger.LogInfo(Request.RawUrl + ": " + info);
        }

        public void Log(Exception e, string info)
        {
            ProcessorLogger.LogException(e, Request.RawUrl + ": " + info);
        }

        public void LogException(Exception e, string info)
        {
            Log(e, info);
        }

        /// <summary>Answers 400 with the text (unless the answer has begun) and logs it.</summary>
        protected void SendHttpError(string message)
        {
            Log(message);
            try
            {
                Response.SendChunked = false;
            }
            catch (InvalidOperationException)
            {
                // The answer has begun.
            }
            TrySetResult(HttpStatusCode.BadRequest, message);
        }

        /// <summary>Logs the failure and answers 400 unless the answer has begun (an earlier error answer, say).</summary>
        protected void SetErrorStatus(string message)
        {
            Log(message);
            try
            {
                Response.StatusCode = (int)HttpStatusCode.BadRequest;
            }
            catch (InvalidOperationException)
            {
                // The answer has begun.
            }
        }

        protected void SendBadResponseAndFinish(string message)
        {
            SendHttpError(message);
        }

        protected void LogAndSendError(string message)
        {
            SendHttpError(message);
        }

        protected void SendErrorResponse(string message)
        {
            SendHttpError(message);
        }

        protected void WriteTextToBrowser(string message)
        {
            SendHttpError(message);
        }

        /// <summary>The request's user (the dispatcher authenticated it); false with an error when the credentials name no user of the configuration.</summary>
        protected bool ParseUserInfo()
        {
            if (CurrentUser != null)
                return true;
            SendHttpError("The credentials name no user of the configuration");
            return false;
        }

        protected bool ParseAuthInfo()
        {
            return ParseUserInfo();
        }

        /// <summary>The object as the serializer (XML, JSON …) writes it, in UTF-8.</summary>
        protected static byte[] SerializeXml(object value, ResponseSerializer serializer)
        {
            return Encoding.UTF8.GetBytes(serializer.Serialize(value));
        }
    }

    /// <summary>
    /// A raw HTTP processor of one channel's video or events: it parses the channel (channelid), the device
    /// name and the user, checks the user's rights to the channel, and ends when the client goes, the server
    /// stops it or it sets Quit.
    /// </summary>
    public abstract class RawRequestProcessor : AuthenticatedRequestProcessor
    {
        /// <summary>Text form of the times that clients send (starttime, fromtime, totime).</summary>
        public static readonly string[] DateTimeFormats = { "dd.MM.yyyy H:mm:ss.fff", "dd.MM.yyyy H:mm:ss", "dd.MM.yyyy HH:mm:ss.fff", "dd.MM.yyyy HH:mm:ss" };

        protected Guid _channelId;
        protected bool _isFinished;

        /// <summary>Set by a one-frame request: what it used is released at once instead of kept for the next request.</summary>
        protected bool _shouldReleaseOnlyWorkingSet;

        protected RawRequestProcessor(IRequestValidator requestValidator, IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader)
            : base(requestValidator, authorizator, channelsConfigReader)
        {
        }

        /// <summary>The requested channel as the configuration holds it (after ParseChannel).</summary>
        protected SecChannel SecChannel { get; private set; }

        /// <summary>The name that the client gave its device (devicename), for the log.</summary>
        protected string DeviceName { get; private set; }

        protected Guid ChannelId
        {
            get { return _channelId; }
        }

        protected Guid CameraId
        {
            get { return _channelId; }
        }

        protected Guid ExistentRealtimeCameraChannelId
        {
            get { return _channelId; }
        }

        /// <summary>The processor ends its answer: set by itself, or when the server stops it.</summary>
        protected bool Quit
        {
            get { return _isFinished || Stopped; }
            set { _isFinished = value; }
        }

        protected new bool Stop
        {
            get { return Quit; }
            set { Quit = value; }
        }

        public Guid GetChannelId()
        {
            return _channelId;
        }

        public Guid GetCurrentChannelId()
        {
            return _channelId;
        }

        protected Guid CheckChannelAndDevice()
        {
            return _channelId;
        }

        /// <summary>Stops the processor and cuts its client.</summary>
        public void DisconnectAndDispose()
        {
            base.Stop();
            try
            {
                Response.Abort();
            }
            catch (Exception e)
            {
                Log(e, "DisconnectAndDispose");
            }
        }

        /// <summary>
        /// The channel (channelid) of a user of the configuration; false, with an error answer, when it is
        /// missing, malformed or not in the configuration.
        /// </summary>
        protected bool ParseChannel()
        {
            if (!ParseUserInfo())
                return false;
            string channelIdText;
            if (!Params.TryGetValue("channelid", out channelIdText) || string.IsNullOrEmpty(channelIdText))
            {
                SendHttpError("Parameter \"ChannelId\" is absent");
                return false;
            }
            Guid channelId;
            if (!Guid.TryParse(channelIdText, out channelId))
            {
                SendHttpError("Parsing \"ChannelId\" parameter is failed");
                return false;
            }
            var channel = ChannelsConfigReader.FindChannelConfig(channelId);
            if (channel == null)
            {
                SendHttpError("Channel " + channelId + " is not found");
                return false;
            }
            _channelId = channelId;
            SecChannel = channel.ChDef;
            return true;
        }

        protected bool ParseParameterChannelId()
        {
            return ParseChannel();
        }

        protected bool ParseCameraId()
        {
            return ParseChannel();
        }

        protected bool ParseChannelId()
        {
            return ParseChannel();
        }

        /// <summary>The group of channels that the request belongs to (channelgroupid, optional); false, with an error answer, when malformed.</summary>
        protected bool ParseChannelGroupId()
        {
            string groupIdText;
            if (!Params.TryGetValue("channelgroupid", out groupIdText) || string.IsNullOrEmpty(groupIdText))
                return true;
            Guid groupId;
            if (!Guid.TryParse(groupIdText, out groupId))
            {
                SendHttpError("Parsing \"ChannelGroupId\" parameter is failed");
                return false;
            }
            ChannelGroupId = groupId;
            return true;
        }

        /// <summary>The group of channels given with the request (Guid.Empty when none).</summary>
        protected Guid ChannelGroupId { get; private set; }

        protected bool ParseDeviceName()
        {
            string name;
            DeviceName = Params.TryGetValue("devicename", out name) ? name : string.Empty;
            return true;
        }

        /// <summary>The parameters that every channel request has besides the channel: device name and user.</summary>
        protected bool ParseCommonParams()
        {
            return ParseDeviceName() && ParseUserInfo();
        }

        protected bool ParseCommonRealtimeChannelParams()
        {
            return ParseCommonParams();
        }

        protected bool ParseRealtimeCameraParams()
        {
            return ParseCommonParams();
        }

        /// <summary>The channel and the common parameters.</summary>
        protected bool ParseCommonParameters()
        {
            return ParseChannel() && ParseCommonParams();
        }

        protected bool ParseBaseParams()
        {
            return ParseCommonParameters();
        }

        /// <summary>A time parameter in the clients' form; false, with an error answer, when it is missing or malformed.</summary>
        protected bool CheckDateTimeParameter(string name, ref DateTime value)
        {
            try
            {
                CommonChannelRequestParameters.ParseDateTimeParam(Params, name, ref value);
                return true;
            }
            catch (ParameterParseException e)
            {
                SendHttpError(e.Message);
                return false;
            }
        }

        protected bool CheckIfChannelIsAllowedToBeSeen()
        {
            if (Authorizator.IsGrantedRtForUser(CurrentUser, _channelId))
                return true;
            SendHttpError("Access to the channel's live video is denied");
            return false;
        }

        protected bool CheckIfChannelIsAllowedToBeArchived()
        {
            if (Authorizator.IsGrantedArchiveForUser(CurrentUser, _channelId))
                return true;
            SendHttpError("Access to the channel's archive is denied");
            return false;
        }

        /// <summary>A text part of a multipart/x-mixed-replace answer (boundary --myboundary), such as "End of archive".</summary>
        protected static string GetMessageContent(string message)
        {
            return string.Format("--myboundary\r\nContent-Type: text/plain\r\nContent-Length: {0}\r\n\r\n{1}", Encoding.Default.GetByteCount(message), message);
        }

        /// <summary>A text part of a MIME stream.</summary>
        protected static byte[] DumpString(string message)
        {
            var textBytes = Encoding.UTF8.GetBytes(message);
            var header = MimeHelper.GetMimeHeader("text/plain", textBytes.Length, DateTime.UtcNow);
            var part = new byte[header.Length + textBytes.Length];
            Buffer.BlockCopy(header, 0, part, 0, header.Length);
            Buffer.BlockCopy(textBytes, 0, part, header.Length, textBytes.Length);
            return part;
        }

        /// <summary>An empty image part that keeps a multipart stream alive while it has nothing to send.</summary>
        protected static byte[] SendDefaultNullImage()
        {
            return MultipartContentHelper.GetPartHeader("image/jpeg", 0, DateTime.UtcNow);
        }
    }

    /// <summary>The headers of the parts of the gateway's MIME streams, as the clients' stream parsers read them.</summary>
    public static class MimeHelper
    {
        /// <summary>"--myboundary", Content-Type, Content-Length, Timestamp (local, text), BinaryTimestamp, a blank line.</summary>
        public static byte[] GetMimeHeader(string contentType, int length, DateTime timestampUtc)
        {
            return Encoding.UTF8.GetBytes(string.Format(CultureInfo.InvariantCulture,
                "--myboundary\r\nContent-Type: {0}\r\nContent-Length: {1}\r\nTimestamp: {2:dd.MM.yyyy HH:mm:ss}\r\nBinaryTimestamp: {3}\r\n\r\n",
                contentType, length, timestampUtc.ToLocalTime(), timestampUtc.ToBinary()));
        }
    }

    /// <summary>A multipart/x-mixed-replace answer: its content type, part headers and writer.</summary>
    public static class MultipartContentHelper
    {
        public const string MultipartContentType = "multipart/x-mixed-replace; boundary=--myboundary";

        public static byte[] GetPartHeader(string contentType, int length, DateTime timestampUtc)
        {
            return MimeHelper.GetMimeHeader(contentType, length, timestampUtc);
        }

        public static ChunkedWriter GetResposeMultipartStreamHandler(System.IO.Stream stream, int bufferedBlocks, int timeoutMs)
        {
            return new ChunkedWriter(stream, bufferedBlocks, timeoutMs);
        }
    }
}

namespace Gardalor.ClientServer.RawProcessors
{
    /// <summary>A query parameter that is malformed or missing; its message is the answer to the client.</summary>
    public class ParameterParseException : Exception
    {
        public ParameterParseException(string message)
            : base(message)
        {
        }
    }

    /// <summary>Parameters of a channel request beyond the channel itself, parsed from the query.</summary>
    public class CommonChannelRequestParameters
    {
        protected readonly IChannelsConfigReader ChannelsConfigReader;

        public CommonChannelRequestParameters(IChannelsConfigReader channelsConfigReader)
        {
            ChannelsConfigReader = channelsConfigReader;
        }

        /// <summary>A time in the clients' form (RawRequestProcessor.DateTimeFormats, else any form DateTime reads), as local time.</summary>
        public static void ParseDateTimeParam(Dictionary<string, string> parameters, string name, ref DateTime value)
        {
            string parameterText;
            if (!parameters.TryGetValue(name, out parameterText) || string.IsNullOrEmpty(parameterText))
                throw new ParameterParseException(string.Format("Parameter \"{0}\" is absent", name));
            DateTime parsed;
            if (!DateTime.TryParseExact(parameterText, RawRequestProcessor.DateTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out parsed) &&
                !DateTime.TryParse(parameterText, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out parsed))
                throw new ParameterParseException(string.Format("Parsing \"{0}\" parameter is failed", name));
            value = parsed;
        }
    }
}
