using System;
using System.IO;
using Gardalor.Util;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Non-generic face of the typed request processors, through which the dispatcher runs them. The answer
    /// goes to OutputStream as frames (FrameHeaderBuilder): the answer objects, or the exception that refused
    /// or broke the request.
    /// </summary>
    public abstract class TypedRequestProcessor : ClientRequestContext
    {
        private static readonly AntifloodService DefaultAntiflood = new AntifloodService();
        private static readonly IMcLogger RequestsLog = Logger.CreateLogger("Requests");

        /// <summary>Who sent the request.</summary>
        public ClientData ClientData { get; private set; }

        /// <summary>The credentials of the request being processed.</summary>
        protected AuthInfo AuthInfo { get; private set; }

        /// <summary>The client's stream, where the answer is written.</summary>
        protected Stream OutputStream { get; private set; }

        internal AntifloodService Antiflood { get; set; }

        /// <summary>Hands the processor its client and answer stream; called by the dispatcher.</summary>
        public void Attach(ClientData clientData, Stream outputStream)
        {
            ClientData = clientData;
            OutputStream = outputStream;
        }

        /// <summary>The request type that this processor serves.</summary>
        public abstract Type RequestType { get; }

        /// <summary>Validates and processes the request, writing its answer to OutputStream.</summary>
        public void Execute(ServerRequest request)
        {
            AuthInfo = request.AuthInfo;
            ExecuteTyped(request);
        }

        internal abstract void ExecuteTyped(ServerRequest request);

        /// <summary>Writes one answer object as a frame.</summary>
        protected bool SendObject(ChunkedWriter writer, object answer)
        {
            var bytes = SerializationHelper.Serialize(answer);
            var header = FrameHeaderBuilder.GetBytes(bytes.Length);
            var frame = new byte[header.Length + bytes.Length];
            Buffer.BlockCopy(header, 0, frame, 0, header.Length);
            Buffer.BlockCopy(bytes, 0, frame, header.Length, bytes.Length);
            return writer.Write(frame, 0, frame.Length, true);
        }

        IMcLogger ClientRequestContext.LoggerInstance
        {
            get { return RequestsLog; }
        }

        string ClientRequestContext.GetFormattedLogStr(string info)
        {
            return string.Format("[{0}] {1}: {2}", ClientData == null ? string.Empty : ClientData.ClientAddress, this, info);
        }

        /// <summary>
        /// Counts a wrong login or password from this client; after too many in a row the client is banned for
        /// a while and the dispatcher refuses its requests.
        /// </summary>
        protected void CheckAntiFloodWhenIncorrectLoginOrPassword()
        {
            (Antiflood ?? DefaultAntiflood).RegisterFailure(ClientData == null ? string.Empty : ClientData.ClientAddress, GetType().Name);
        }
    }

    /// <summary>
    /// A typed request processor: _ValidateRequestSafe may refuse the request (its exception is the answer),
    /// Initialize prepares, ProcessRequestInternal does the work and writes any answer to OutputStream.
    /// </summary>
    public abstract class RequestProcessor<TRequest> : TypedRequestProcessor
        where TRequest : ServerRequest
    {
        public override Type RequestType
        {
            get { return typeof(TRequest); }
        }

        internal override void ExecuteTyped(ServerRequest request)
        {
            var typed = (TRequest)request;
            var refusal = _ValidateRequestSafe(typed);
            if (refusal != null)
                throw new RequestRefusedException(refusal);
            Initialize(typed);
            ProcessRequestInternal(typed);
        }

        /// <summary>Returns the exception that refuses the request, or null to go on.</summary>
        protected virtual Exception _ValidateRequestSafe(TRequest request)
        {
            return null;
        }

        protected virtual void Initialize(TRequest request)
        {
        }

        protected abstract void ProcessRequestInternal(TRequest request);
    }

    /// <summary>Carries a processor's refusal out of Execute, so that the refusal itself is the answer.</summary>
    public class RequestRefusedException : Exception
    {
        public RequestRefusedException(Exception refusal)
            : base(refusal.Message, refusal)
        {
        }
    }

    /// <summary>
    /// A processor whose answer is a stream of objects: _Initialize starts the work, then the base repeatedly
    /// calls _PrepareDataForSending and sends what queueReader holds (at most MaxSentObjects per round) until
    /// _WorkDone is true and the queue is empty, or the client goes away; _Release runs at the end in any case.
    /// While nothing comes to send, a KeepAliveEvent goes now and then: a client that left makes it fail.
    /// </summary>
    public abstract class StreamedRequestProcessor<TRequest, TResponse> : RequestProcessor<TRequest>
        where TRequest : ServerRequest
    {
        /// <summary>How long a round waits for data before it checks again.</summary>
        private const int WaitTimeoutMs = 100;

        /// <summary>How long the answer may stay silent before a KeepAliveEvent goes.</summary>
        private const int KeepAliveIntervalMs = 2000;

        /// <summary>The size of the answer queues of the streamed processors.</summary>
        protected const int DataQueueSize = 64;

        /// <summary>Where the answers come from.</summary>
        protected CommonTools.DataQueue.IQueueReader<TResponse> queueReader;

        /// <summary>Most objects sent in one round.</summary>
        protected int MaxSentObjects = 1;

        /// <summary>The processors of this kind that stream now, and those started since the server last counted.</summary>
        public static int ActiveSRProcessors;

        public static int SRProcessorsCounter;

        protected sealed override void ProcessRequestInternal(TRequest request)
        {
            System.Threading.Interlocked.Increment(ref ActiveSRProcessors);
            System.Threading.Interlocked.Increment(ref SRProcessorsCounter);
            try
            {
                _Initialize(request);
                using (var writer = new ChunkedWriter(OutputStream, 5, 0))
                {
                    int lastSent = Environment.TickCount;
                    while (true)
                    {
                        _PrepareDataForSending(request);
                        bool sentAny = false;
                        for (int i = 0; i < MaxSentObjects && queueReader != null && queueReader.HasData; i++)
                        {
                            var item = queueReader.Dequeue(0);
                            if (item == null)
                                break;
                            if (!SendObject(writer, item))
                                return;
                            sentAny = true;
                        }
                        if (_WorkDone && (queueReader == null || !queueReader.HasData))
                            return;
                        if (sentAny)
                            lastSent = Environment.TickCount;
                        else if (unchecked(Environment.TickCount - lastSent) >= KeepAliveIntervalMs)
                        {
                            // Writing to a client that closed its side fails (at the latest on the second write).
                            if (!SendObject(writer, new KeepAliveEvent()))
                                return;
                            lastSent = Environment.TickCount;
                        }
                        if (!sentAny && queueReader != null)
                            queueReader.GetWaitHandle().WaitOne(WaitTimeoutMs);
                    }
                }
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref ActiveSRProcessors);
                _Release();
            }
        }

        protected abstract void _Initialize(TRequest request);

        protected abstract void _PrepareDataForSending(TRequest request);

        protected abstract bool _WorkDone { get; }

        protected abstract void _Release();
    }

    /// <summary>
    /// A processor with one answer object, from ProcessAndGetResult. A big answer (IsBigResult) is sent as a
    /// LargePayloadWrapper with the chunk count, then the serialized answer in chunks of raw bytes.
    /// </summary>
    public abstract class SingleObjectRequestProcessor<TRequest, TResponse> : RequestProcessor<TRequest>
        where TRequest : ServerRequest
    {
        private const int ChunkSize = 8388608;

        protected virtual bool IsBigResult
        {
            get { return false; }
        }

        protected abstract TResponse ProcessAndGetResult(TRequest request);

        protected override void ProcessRequestInternal(TRequest request)
        {
            object result = ProcessAndGetResult(request);
            using (var writer = new ChunkedWriter(OutputStream, 5, 0))
            {
                if (!IsBigResult)
                {
                    SendObject(writer, result);
                    return;
                }
                var bytes = SerializationHelper.Serialize(result);
                var chunks = (bytes.Length + ChunkSize - 1) / ChunkSize;
                if (!SendObject(writer, new LargePayloadWrapper(chunks)))
                    return;
                for (int pos = 0; pos < bytes.Length; pos += ChunkSize)
                {
                    int count = Math.Min(ChunkSize, bytes.Length - pos);
                    var header = FrameHeaderBuilder.GetBytes(count);
                    if (!writer.Write(header, 0, header.Length, false) || !writer.Write(bytes, pos, count, true))
                        return;
                }
            }
        }
    }
}
