using System;
using Gardalor;

// ReSharper disable InconsistentNaming

internal class FramePacketSplitter
{
    /// <summary>
    ///     Разбить Nal Unit на пакеты
    /// </summary>
    /// <param name="nu">Nal unit для разбиения</param>
    /// <param name="currentRtpSeqNumber">Инициализирующий номер RTP-пакета</param>
    /// <param name="bytesPerPacket">Кол-во байт на пакет </param>
    public static ReferencedEnumerable<RtpPacket> CreateRtpPackets(IReferencedBytes nu, ref ushort currentRtpSeqNumber, uint timestamp, int bytesPerPacket = 1440)
    {
        // Each packet gets the same flags and timestamp; only the sequence number differs.
        // Example: 3000 bytes at 1440 per packet give 1440, 1440 and 120 bytes, and the sequence
        // number advances by 3.
        using (var retval = new ReferencedList<RtpPacket>())
        {
            var currentOffset = 0;

            while (currentOffset < nu.Length)
            {
                var remainingCount = Math.Min(bytesPerPacket, nu.Length - currentOffset);

                using (var payload = nu.CreateSubReferencedBytes(currentOffset, remainingCount))
                {
                    using (var rtpNalUnit = new RtpPacket(0, true, currentRtpSeqNumber, timestamp, 0, payload))
                        retval.Add(rtpNalUnit);
                }

                // Wraps from 65535 to 0 in the default unchecked context, and the caller sees the
                // advanced value through ref.
                currentRtpSeqNumber++;
                currentOffset += remainingCount;
            }
            // The caller receives a copy made before retval is disposed.
            return retval.CreateReferencedListCopy();
        }
    }
}
