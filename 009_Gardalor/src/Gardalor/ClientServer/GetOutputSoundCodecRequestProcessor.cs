/*
 * Streams back exactly one output sound codec for a channel, looked up by the channel's IP
 * address. A static cache shared by all instances maps IPs to codecs, and a hit is queued at once.
 * On a miss the code locks the device type's codec getter, checks the cache again, calls the
 * getter and caches the result unless it is null or a DynamicOutputSoundCodec. Validation first
 * requires the channel to exist on the server.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.IpDevices.OutputSoundCodecs;
using Gardalor.IpDevices.Registration;

namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false)]
    class GetOutputSoundCodecRequestProcessor : StreamedRequestProcessor<GetOutputSoundCodecRequest, OutputSoundCodec>
    {
        private bool _workDone;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly DataQueue<OutputSoundCodec> _queue;
        /// <summary>
        /// Shared across requests and guarded by locking on itself; dynamic codecs and failed
        /// lookups are never stored, so they are fetched again on each request.
        /// </summary>
        private static readonly Dictionary<string, OutputSoundCodec> DynamicOutputCodecsMapCache = new Dictionary<string, OutputSoundCodec>();

        public override string ToString()
        {
            return "GetOutputSoundCodecRequestProcessor";
        }

        public GetOutputSoundCodecRequestProcessor(IChannelsConfigReader channelsConfigReader)
        {
            // Capacity one, matching MaxSentObjects, since each request sends a single codec; the
            // base class reads it through queueReader.
            _queue = new DataQueue<OutputSoundCodec>(1, false, false);
            _channelsConfigReader = channelsConfigReader;
            queueReader = _queue;
            MaxSentObjects = 1;
        }

        protected override void _Initialize(GetOutputSoundCodecRequest request)
        {
        }

        protected override void _PrepareDataForSending(GetOutputSoundCodecRequest request)
        {
            SecChannel chDef = _channelsConfigReader.FindChannelConfig(request.ChannelId).ChDef;
            string ip = chDef.Ip;
            OutputSoundCodec outputSoundCodec;

            // Fast path: a cached codec is queued without touching the device registry.
            lock (DynamicOutputCodecsMapCache)
            {
                if (DynamicOutputCodecsMapCache.TryGetValue(ip, out outputSoundCodec))
                {
                    _queue.Enqueue(outputSoundCodec);
                    return;
                }
            }

            var getOutputSoundCodec = AnalyticsRegistry.GetEventCatalog().RegisteredDevices[chDef.DevTypeId].GetOutputSoundCodec;

            // Locking on the getter delegate lets only one thread at a time fetch through it. The
            // second cache check inside the lock stops threads that were waiting from fetching
            // again and adding the same IP twice.
            lock (getOutputSoundCodec)
            {
                bool codecMissing = false;
                lock (DynamicOutputCodecsMapCache)
                {
                    if (!DynamicOutputCodecsMapCache.TryGetValue(ip, out outputSoundCodec))
                    {
                        codecMissing = true;
                    }
                }

                if (codecMissing)
                {
                    try
                    {
                        outputSoundCodec = getOutputSoundCodec(chDef.ExtractConnectionParameters());
                    }
                    catch (OutOfMemoryException)
                    {
                        throw;
                    }
                    catch (Exception exc)
                    {
                        // Any failure except running out of memory is logged and swallowed,
                        // leaving outputSoundCodec null, and that null is then queued as the
                        // answer.
                        Logger.LogException(
                            exc, "Не удалось получить звуковой кодек для передачи звука");
                    }

                    if (outputSoundCodec != null && !(outputSoundCodec is DynamicOutputSoundCodec))
                    {
                        lock (DynamicOutputCodecsMapCache)
                        {
                            DynamicOutputCodecsMapCache.Add(chDef.Ip, outputSoundCodec);
                        }
                    }
                }
            }

            // Queues the fetched codec, which may be null when the getter failed or returned
            // nothing.
            _queue.Enqueue(outputSoundCodec);
            _workDone = true;
        }

        protected override bool _WorkDone
        {
            get { return _workDone; }
        }

        protected override Exception _ValidateRequestSafe(GetOutputSoundCodecRequest request)
        {
            if (!ServerContext.HasChannel(request.ChannelId))
            {
                return new GardalorException("Указанный в запросе канал отсуствует на сервере");
            }

            return base._ValidateRequestSafe(request);
        }

        protected override void _Release()
        {
        }
    }
}
