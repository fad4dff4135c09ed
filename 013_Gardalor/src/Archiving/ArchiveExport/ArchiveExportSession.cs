using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving.ArchiveExport
{
    /// <summary>
    /// Exports archive to MP4 files in the background: each channel of the request into its file, H.264 as it was
    /// recorded (MJPEG as JPEG pictures), its sound (when asked) as G.711 mu-law made by the decoding service's
    /// sound converter. It reports the start, each video frame, the end of the request, and then success
    /// (progress 100) or the error.
    /// </summary>
    public class ArchiveExportSession : IArchiveExportChannel
    {
        private readonly FrameDecodingService _decodingService;
        private readonly Action<int> _onProgress;
        private readonly Action<ExportArchiveErrorType> _onError;
        private readonly Action<RawFrameWrapper, Guid, int, bool> _onVideoFrame;
        private readonly Action<Guid> _onRequestStarted;
        private readonly Action<Guid> _onRequestFinished;
        private readonly ExportUserContext _context;
        private volatile bool _disposed;

        public ArchiveExportSession(FrameDecodingService decodingService, Action<int> onProgress, Action<ExportArchiveErrorType> onError,
            Action<RawFrameWrapper, Guid, int, bool> onVideoFrame, Action<Guid> onRequestStarted, Action<Guid> onRequestFinished,
            ExportUserContext context)
        {
            if (decodingService == null) throw new ArgumentNullException("decodingService");
            if (context == null) throw new ArgumentNullException("context");
            _decodingService = decodingService;
            _onProgress = onProgress;
            _onError = onError;
            _onVideoFrame = onVideoFrame;
            _onRequestStarted = onRequestStarted;
            _onRequestFinished = onRequestFinished;
            _context = context;
        }

        public void ExportRequestAsync(ExportArchiveRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("request");
            new Thread(() => Export(request)) { IsBackground = true, Name = "Archive export " + request.Id }.Start();
        }

        public void Dispose()
        {
            _disposed = true;
        }

        private void Export(ExportArchiveRequest request)
        {
            Raise(_onRequestStarted, request.Id);
            ExportArchiveErrorType? error = null;
            try
            {
                for (int i = 0; i < request.Channels.Count && error == null && !_disposed; i++)
                    error = ExportChannel(request, request.Channels[i], request.FileNames[i]);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Archive export");
                error = ExportArchiveErrorType.ARCHIVED_VIDEO_CONVERSION_ERROR;
            }
            Raise(_onRequestFinished, request.Id);
            if (error != null)
            {
                if (_onError != null)
                    _onError(error.Value);
            }
            else if (_onProgress != null)
            {
                _onProgress(100);
            }
        }

        private ExportArchiveErrorType? ExportChannel(ExportArchiveRequest request, ChannelExportInfo channel, string fileName)
        {
            if (File.Exists(fileName) && !request.Overwrite)
                return ExportArchiveErrorType.FILE_CREATION_ERROR;
            FileStream file;
            try
            {
                file = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Archive export: " + fileName);
                return ExportArchiveErrorType.FILE_CREATION_ERROR;
            }
            try
            {
                using (var writer = new Mp4Writer(file))
                using (var soundConverter = _decodingService.CreateSoundFrameConverter())
                {
                    ExportArchiveErrorType? error = WriteFrames(request, channel, writer, soundConverter);
                    if (error == null)
                        writer.Finish();
                    return error;
                }
            }
            catch (IOException ex)
            {
                Logger.LogException(ex, "Archive export: " + fileName);
                int code = ex.HResult & 0xFFFF;
                return code == 0x70 || code == 0x27 ? ExportArchiveErrorType.NOT_ENOUGH_SPACE_FOR_FILE : ExportArchiveErrorType.FILE_CREATION_ERROR;
            }
        }

        private ExportArchiveErrorType? WriteFrames(ExportArchiveRequest request, ChannelExportInfo channel, Mp4Writer writer, SoundFrameConverter soundConverter)
        {
            int fps = request.Fps > 0 ? (int)Math.Round(request.Fps) : 25;
            int fixedDurationMs = Math.Max(1, (int)Math.Round(1000.0 / (request.Fps > 0 ? request.Fps : 25)));
            byte[] pending = null;
            bool pendingKey = false;
            DateTime pendingTime = DateTime.MinValue;
            foreach (FrameRef frame in _context.ReadFrames(channel, request.From, request.To))
            {
                using (frame)
                {
                    if (_disposed)
                        return null;
                    RawFrameWrapper wrapper = frame.FrameWrapper;
                    if (wrapper.IsSoundFrame())
                    {
                        if (channel.AddSound && pending != null)
                        {
                            var muLaw = soundConverter.ConvertSoundFragment(frame, FrameEncodingFormats.G711U);
                            if (muLaw != null)
                            {
                                var bytes = new byte[muLaw.Length];
                                Buffer.BlockCopy(muLaw.Buffer, muLaw.Offset, bytes, 0, muLaw.Length);
                                writer.AddSound(bytes);
                            }
                        }
                        continue;
                    }
                    if (!wrapper.IsVideoFrame() || wrapper.UndecodedRefData == null)
                        continue;
                    byte[] sample = ToSample(writer, wrapper);
                    if (sample == null)
                    {
                        if (writer.VideoFormat == null && !(wrapper.IsH264() || wrapper.IsMjpeg()))
                            return ExportArchiveErrorType.ARCHIVED_VIDEO_CONVERSION_ERROR;
                        continue;
                    }
                    if (pending != null)
                    {
                        int duration = request.IsTimestamps ? (int)(wrapper.TimeStamp - pendingTime).TotalMilliseconds : fixedDurationMs;
                        writer.AddVideoSample(pending, duration, pendingKey);
                    }
                    pending = sample;
                    pendingKey = wrapper.IsIFrame();
                    pendingTime = wrapper.TimeStamp;
                    if (_onVideoFrame != null)
                        _onVideoFrame(wrapper, channel.ChannelId, fps, pendingKey);
                }
            }
            if (pending != null)
                writer.AddVideoSample(pending, fixedDurationMs, pendingKey);
            return writer.VideoSampleCount == 0 ? ExportArchiveErrorType.ARCHIVED_VIDEO_CONVERSION_ERROR : (ExportArchiveErrorType?)null;
        }

        /// <summary>The frame as a sample of the file, or null while the file can't take it (no key frame with its parameters yet).</summary>
        private static byte[] ToSample(Mp4Writer writer, RawFrameWrapper wrapper)
        {
            IReferencedBytes data = wrapper.UndecodedRefData;
            if (wrapper.IsMjpeg())
            {
                if (writer.VideoFormat == null)
                {
                    int width, height;
                    if (!VideoBitstream.TryGetJpegSize(data.Buffer, data.Offset, data.Length, out width, out height))
                        return null;
                    writer.VideoFormat = "jpeg";
                    writer.Width = width;
                    writer.Height = height;
                }
                if (writer.VideoFormat != "jpeg")
                    return null;
                var picture = new byte[data.Length];
                Buffer.BlockCopy(data.Buffer, data.Offset, picture, 0, data.Length);
                return picture;
            }
            if (!wrapper.IsH264() || writer.VideoFormat == "jpeg")
                return null;
            var units = VideoBitstream.SplitNalUnits(data.Buffer, data.Offset, data.Length);
            byte[] additional = wrapper.GetAdditionalData();
            if (additional != null)
                units.InsertRange(0, VideoBitstream.SplitNalUnits(additional, 0, additional.Length));
            if (writer.VideoFormat == null)
            {
                byte[] sps = units.Find(u => (u[0] & 0x1F) == 7), pps = units.Find(u => (u[0] & 0x1F) == 8);
                int width, height;
                if (!wrapper.IsIFrame() || sps == null || pps == null || sps.Length < 4 || !VideoBitstream.TryGetSpsSize(sps, out width, out height))
                    return null;
                writer.VideoFormat = "avc1";
                writer.Sps = sps;
                writer.Pps = pps;
                writer.Width = width;
                writer.Height = height;
            }
            using (var sample = new MemoryStream())
            {
                foreach (var unit in units)
                {
                    int type = unit[0] & 0x1F;
                    if (type == 7 || type == 8 || type == 9)
                        continue;
                    sample.WriteByte((byte)(unit.Length >> 24));
                    sample.WriteByte((byte)(unit.Length >> 16));
                    sample.WriteByte((byte)(unit.Length >> 8));
                    sample.WriteByte((byte)unit.Length);
                    sample.Write(unit, 0, unit.Length);
                }
                return sample.Length == 0 ? null : sample.ToArray();
            }
        }

        private static void Raise(Action<Guid> handler, Guid id)
        {
            if (handler != null)
                handler(id);
        }
    }
}
