using System;
using Gardalor.Frames;
using Gardalor.Frames.Sound;
using Gardalor.Frames.Video;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A frame of a channel with what the server needs to know of it: its kind (sound or video, key frame or
    /// not), its encoding, its time and its undecoded bytes.
    /// </summary>
    public class RawFrameWrapper
    {
        private RawFrameWrapper(RawFrame frame)
        {
            Frame = frame;
        }

        public static RawFrameWrapper CreateFromRawFrame(RawFrame frame)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");
            return new RawFrameWrapper(frame);
        }

        public RawFrame Frame { get; private set; }

        public FrameId Id { get; set; }

        public DateTime TimeStamp
        {
            get { return Frame.TimeStamp; }
        }

        public IReferencedBytes UndecodedRefData
        {
            get { return Frame.UndecodedRefData; }
            set { Frame.UndecodedRefData = value; }
        }

        public FrameEncodingFormats EncodingFormat
        {
            get
            {
                if (Frame is RawMJPEGFrame) return FrameEncodingFormats.MJPEG;
                if (Frame is RawH264IFrame) return FrameEncodingFormats.H264_I;
                if (Frame is RawH264PFrame) return FrameEncodingFormats.H264_P;
                if (Frame is RawMPEG4IFrame) return FrameEncodingFormats.MPEG4_I;
                if (Frame is RawMPEG4PFrame) return FrameEncodingFormats.MPEG4_P;
                if (Frame is RawAACFrame) return FrameEncodingFormats.AAC;
                if (Frame is RawPCMFrame) return FrameEncodingFormats.PCM;
                if (Frame is RawG711AFrame) return FrameEncodingFormats.G711A;
                if (Frame is RawG711UFrame) return FrameEncodingFormats.G711U;
                if (Frame is RawG7221Frame) return FrameEncodingFormats.G72221;
                if (Frame is RawG726Frame) return FrameEncodingFormats.G726;
                if (Frame is RawG729AFrame) return FrameEncodingFormats.G729A;
                if (Frame is RawGSMAMRFrame) return FrameEncodingFormats.GSMAMR;
                if (Frame is RawIMAFrame) return FrameEncodingFormats.IMA;
                if (Frame is RawMSADPCMFrame) return FrameEncodingFormats.MSADPCM;
                return FrameEncodingFormats.Undefined;
            }
        }

        public bool IsSoundFrame()
        {
            return Frame is RawSoundFrame;
        }

        public bool IsVideoFrame()
        {
            return Frame is RawVideoFrame;
        }

        /// <summary>A frame that decodes on its own: a key frame, or any MJPEG picture.</summary>
        public bool IsIFrame()
        {
            return Frame is RawH264IFrame || Frame is RawHevcIFrame || Frame is RawMPEG4IFrame || Frame is RawMxPegIFrame || Frame is RawMJPEGFrame;
        }

        public bool IsH264()
        {
            return Frame is RawH264Frame;
        }

        public bool IsMjpeg()
        {
            return Frame is RawMJPEGFrame;
        }

        public bool IsHevc()
        {
            return Frame is RawHevcFrame;
        }

        public bool IsMpeg4()
        {
            return Frame is RawMPEG4Frame;
        }

        public bool IsMxPeg()
        {
            return Frame is RawMxPegFrame;
        }

        /// <summary>The decoder setup that a key frame carries (H.264 SPS and PPS), or null.</summary>
        public byte[] GetAdditionalData()
        {
            var h264 = Frame as RawH264IFrame;
            if (h264 != null) return h264.SpecInitData;
            var hevc = Frame as RawHevcIFrame;
            if (hevc != null) return hevc.SpecInitData;
            var mpeg4 = Frame as RawMPEG4IFrame;
            return mpeg4 == null ? null : mpeg4.SpecInitData;
        }
    }

    /// <summary>
    /// A reference to a frame of a source (channel): copies share the frame's bytes, and the bytes go back to
    /// their pool when the last reference is disposed. Serialized (to a client) with a copy of its bytes.
    /// </summary>
    [Serializable]
    public class FrameRef : IDisposable, System.Runtime.Serialization.ISerializable
    {
        private bool _disposed;

        protected FrameRef(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            var frame = (RawFrame)info.GetValue("Frame", typeof(RawFrame));
            var bytes = (byte[])info.GetValue("Bytes", typeof(byte[]));
            if (bytes != null)
                frame.UndecodedRefData = new ReferencedBytes(bytes);
            FrameWrapper = RawFrameWrapper.CreateFromRawFrame(frame);
            FrameWrapper.Id = (FrameId)info.GetValue("Id", typeof(FrameId));
            SrcId = (Guid)info.GetValue("SrcId", typeof(Guid));
        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            var data = FrameWrapper.UndecodedRefData;
            byte[] bytes = null;
            if (data != null)
            {
                bytes = new byte[data.Length];
                Buffer.BlockCopy(data.Buffer, data.Offset, bytes, 0, data.Length);
            }
            info.AddValue("Frame", FrameWrapper.Frame);
            info.AddValue("Bytes", bytes);
            info.AddValue("Id", FrameWrapper.Id);
            info.AddValue("SrcId", SrcId);
        }

        public FrameRef(RawFrameWrapper frameWrapper, Guid srcId)
        {
            FrameWrapper = frameWrapper;
            SrcId = srcId;
        }

        public RawFrameWrapper FrameWrapper { get; private set; }

        /// <summary>The channel the frame comes from.</summary>
        public Guid SrcId { get; private set; }

        /// <summary>Another reference to the same frame, with its own reference to the bytes.</summary>
        public FrameRef GetCopy()
        {
            var frame = FrameWrapper.Frame;
            var copy = (RawFrame)frame.GetType().GetConstructor(Type.EmptyTypes).Invoke(null);
            CopyFields(frame, copy);
            copy.UndecodedRefData = frame.UndecodedRefData == null ? null : frame.UndecodedRefData.CreateReferencedBytesCopy();
            var wrapper = RawFrameWrapper.CreateFromRawFrame(copy);
            wrapper.Id = FrameWrapper.Id;
            return new FrameRef(wrapper, SrcId);
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            var bytes = FrameWrapper.Frame.UndecodedRefData;
            if (bytes != null)
                bytes.Dispose();
        }

        private static void CopyFields(object from, object to)
        {
            for (var type = from.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    field.SetValue(to, field.GetValue(from));
            }
        }
    }
}
