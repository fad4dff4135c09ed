/*
 * Identifies a frame by a group Guid and a 64-bit number within that group, and converts to and
 * from a fixed binary form. FromByteArray reads back the layout that ToByteArray writes, and
 * equality compares both parts.
 */
using System;
using System.Threading;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// FrameId!
    /// </summary>
    [Serializable]
    public struct FrameId
    {
        /// <summary>
        /// 24 bytes: bytes 0–7 hold NumInSeq in BitConverter's machine byte order, and bytes 8–23
        /// hold the Guid's ToByteArray layout.
        /// </summary>
        public const int Len = 24;

        // Идентификатор группы фреймов
        public Guid SeqId;
        // Уникальный номер фрейма в рамках группы.
        public Int64 NumInSeq;

        /// <summary>
        /// One 16-byte scratch buffer per thread lets FromByteArray build the Guid without
        /// allocating on each call, and without threads overwriting each other's bytes.
        /// </summary>
        private static readonly ThreadLocal<byte[]> ThreadLocalGuidBytes = new ThreadLocal<byte[]>(() => new byte[16]);

        public byte[] ToByteArray()
        {
            var output = new byte[Len];

            Buffer.BlockCopy(BitConverter.GetBytes(NumInSeq), 0, output, 0, 8);
            Buffer.BlockCopy(SeqId.ToByteArray(), 0, output, 8, 16); // 24 

            return output;
        }

        /// <summary>
        /// Needs at least 24 bytes from offset. It changes this struct in place, so calling it on a
        /// copy leaves the original unchanged.
        /// </summary>
        public void FromByteArray(byte[] bytes, int offset)
        {
            NumInSeq = BitConverter.ToInt64(bytes, offset);
            Buffer.BlockCopy(bytes, offset + 8, ThreadLocalGuidBytes.Value, 0, 16);
            SeqId = new Guid(ThreadLocalGuidBytes.Value);
        }

        public bool Equals(FrameId comparedId)
        {
            return SeqId.Equals(comparedId.SeqId) && NumInSeq == comparedId.NumInSeq;
        }

        public override bool Equals(object obj)
        {
            if (obj is FrameId == false) return false;
            var frameId = (FrameId)obj;         
            return Equals(frameId);                        
        }

        public static bool operator ==(FrameId fr1, FrameId fr2)
        {
            return fr1.Equals(fr2);
        }

        public static bool operator !=(FrameId fr1, FrameId fr2)
        {
            return !(fr1 == fr2);
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public static FrameId Empty
        {
            get { return new FrameId(); }
        }
    }
}
