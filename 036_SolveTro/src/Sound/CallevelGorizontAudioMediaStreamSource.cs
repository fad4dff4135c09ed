/*
 * Plays 8 kHz mono 16-bit PCM through a Silverlight MediaStreamSource, built from μ-law sound
 * frames pushed in by SetFrame. SetFrame enqueues under a lock and signals _waitHandle once the
 * queue holds at least _minQueueSize frames. Each GetSampleAsync starts a BackgroundWorker that
 * waits on that handle, dequeues a frame (dropping old frames when the queue has grown too long),
 * decodes every byte into a 16-bit sample and reports it with a running timestamp. The stream
 * reports zero duration and no seeking.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace SolveTro.Sound
{
    public class CallevelGorizontAudioMediaStreamSource : MediaStreamSource
    {
        private const int SampleRate = 8000;
        private const int ChannelCount = 1;
        private const int BitsPerSample = 16;
        /// <summary>
        /// 8000 samples per second × 1 channel × 2 bytes per sample.
        /// </summary>
        private const int ByteRate = 16000;

        private readonly WaveFormatEx _waveFormat;
        private readonly Queue<SoundFrameInfo> _frameQueue = new Queue<SoundFrameInfo>();
        /// <summary>
        /// Open while enough frames are queued; GetAudioSample waits on it and resets it when the
        /// queue drops below the minimum.
        /// </summary>
        private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);

        private int _minQueueSize = 1;

        /// <summary>
        /// Empty attribute set passed with every sample.
        /// </summary>
        private readonly Dictionary<MediaSampleAttributeKeys, string> _emptySampleDict =
            new Dictionary<MediaSampleAttributeKeys, string>();

        /// <summary>
        /// Presentation time of the next sample, the sum of the durations of all samples reported
        /// so far.
        /// </summary>
        private long _currentTimeStamp;
        private MediaStreamDescription _audioDesc;
        private int _maxQueueSize;

        public int BufferLength
        {
            get { return AudioBufferLength; }
            set { AudioBufferLength = value; }
        }

        public CallevelGorizontAudioMediaStreamSource()
        {
            _waveFormat = new WaveFormatEx
            {
                BitsPerSample = BitsPerSample,
                AvgBytesPerSec = ByteRate,
                Channels = ChannelCount,
                BlockAlign = 2,
                Ext = null,
                FormatTag = 1,
                SamplesPerSec = SampleRate,
                Size = 0
            };
            _waveFormat.ValidateWaveFormat();
            // AudioBufferLength is in milliseconds, so the pipeline buffers 700 ms of audio.
            AudioBufferLength = 700;
        }

        protected override void OpenMediaAsync()
        {
            var mediaStreamAttributes = new Dictionary<MediaStreamAttributeKeys, string>();
            var mediaSourceAttributes = new Dictionary<MediaSourceAttributesKeys, string>();
            var mediaStreamDescriptions = new List<MediaStreamDescription>();
            mediaStreamAttributes[MediaStreamAttributeKeys.CodecPrivateData] = _waveFormat.ToHexString();
            _audioDesc = new MediaStreamDescription(MediaStreamType.Audio, mediaStreamAttributes);
            mediaStreamDescriptions.Add(_audioDesc);
            // Zero duration together with CanSeek false presents the source as a live stream.
            mediaSourceAttributes[MediaSourceAttributesKeys.Duration] = TimeSpan.FromMinutes(0).Ticks.ToString(CultureInfo.InvariantCulture);
            mediaSourceAttributes[MediaSourceAttributesKeys.CanSeek] = false.ToString();

            ReportOpenMediaCompleted(mediaSourceAttributes, mediaStreamDescriptions);
        }

        protected override void CloseMedia()
        {
            _audioDesc = null;
        }

        protected override void GetDiagnosticAsync(MediaStreamSourceDiagnosticKind diagnosticKind)
        {
        }

        protected override void GetSampleAsync(MediaStreamType mediaStreamType)
        {
            try
            {
                if (mediaStreamType == MediaStreamType.Audio)
                {
                    // Runs on a worker thread so the blocking wait in GetAudioSample does not hold
                    // the thread that asked for the sample.
                    BackgroundWorker bgw = new BackgroundWorker();
                    bgw.DoWork += (o, a) => GetAudioSample();
                    bgw.RunWorkerAsync();

                }
            }
            catch (Exception e)
            {
                SLogger.LogException(e);

            }
        }

        private void GetAudioSample()
        {
            // Blocks until SetFrame has queued at least _minQueueSize frames.
            _waitHandle.WaitOne();
            byte[] buffer;
            FrameInfo fr;
            
            lock (_frameQueue)
            {
                fr = _frameQueue.Dequeue();
                // Catch-up: with min 25 and max 50, 51 frames left after the first dequeue drops
                // frames until 26 remain, and the last frame dequeued is the one played.
                if (_frameQueue.Count > _maxQueueSize)
                {
                    while (_frameQueue.Count > _minQueueSize + 1)
                    {
                        fr = _frameQueue.Dequeue();
                    }
                }
                buffer = fr.Frame;


                // Closes the gate so the next sample waits for the queue to refill to the minimum.
                if (_frameQueue.Count < _minQueueSize)
                {
                    _waitHandle.Reset();
                }
            }


            Stream stream = new MemoryStream();


            // Each μ-law byte becomes two bytes in the machine's byte order, so a 160-byte frame
            // gives 320 bytes, 20 ms at 16000 bytes per second.
            for (int i = 0; i < buffer.Length; i++)
            {
                short pcm16 = MuLawDecoder.MuLawDecode(buffer[i]);
                stream.Write(BitConverter.GetBytes(pcm16), 0, 2);
            }
            var sample = new MediaStreamSample(
                _audioDesc,
                stream,
                0,
                buffer.Length*2,
                _currentTimeStamp,
                _emptySampleDict);
            // Advances the clock by the playing time of the PCM bytes just reported.
            _currentTimeStamp += _waveFormat.AudioDurationFromBufferSize((uint) (buffer.Length*2));
            ReportGetSampleCompleted(sample);
        }

        /// <summary>
        /// Seeking only reports the requested position back; playback goes on from the queue.
        /// </summary>
        protected override void SeekAsync(long seekToTime)
        {
            ReportSeekCompleted(seekToTime);
        }

        protected override void SwitchMediaStreamAsync(MediaStreamDescription mediaStreamDescription)
        {
        }

        public void SetFrame(SoundFrameInfo frame)
        {
            // Queue bounds come from the first non-empty frame, with framesPerSecond frames making one second.
            // For 160-byte frames, framesPerSecond = 50, min 25 and max 50. Frames over 8000 bytes give framesPerSecond = 0,
            // so max stays 0 and the bounds are computed again on the next frame.
            if (_maxQueueSize==0 && frame!=null && frame.Frame!=null && frame.Frame.Length > 0)
            {
                int framesPerSecond =SampleRate /frame.Frame.Length;
                _minQueueSize = framesPerSecond/2;
                 _maxQueueSize = _minQueueSize+ framesPerSecond / 2;
            }
            // Frames are enqueued even before the bounds are known; the gate opens once the queue
            // reaches the minimum, half a second of audio by the bounds above.
            lock (_frameQueue)
            {
                _frameQueue.Enqueue(frame);
                if (_frameQueue.Count >= _minQueueSize)
                {
                    _waitHandle.Set();
                }
            }


        }
    }
}
