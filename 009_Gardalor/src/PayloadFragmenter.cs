using System;
using Gardalor;

// ReSharper disable InconsistentNaming

internal class PayloadFragmenter
{
    /// <summary>
    ///     Разбить Nal Unit на пакеты
    /// </summary>
    /// <param name="nu">Nal unit для разбиения</param>
    /// <param name="currentRtpSeqNumber">Инициализирующий номер RTP-пакета</param>
    /// <param name="bytesPerPacket">Кол-во байт на пакет </param>
    /// <param name="sendAll">будут ли отправлены все RTP-пакеты или только начальная часть</param>
    public static ReferencedEnumerable<RtpPacket> FragmentIntoPackets(IBytesMemoryManager memoryStorage, IReferencedBytes nu, ref ushort currentRtpSeqNumber, uint timestamp, int bytesPerPacket = 1440, bool sendAll = true)
    {
        var currentOffset = 0;
        using (var retval = new ReferencedList<RtpPacket>())
        {
            // A NAL unit that fits into one fragment's size goes whole into one packet, as a lone
            // FU-A fragment may not be sent. A longer one is split into FU-A fragments: its header
            // byte is dropped and rebuilt from the two-byte FU header.
            if (nu.Length > bytesPerPacket + 1)
            {
                var nalHeaderByte = nu[currentOffset++];
                var nri = (byte) (nalHeaderByte & 0xE0);
                var type = (byte) (nalHeaderByte & 0x1F);
                // The FU indicator keeps the NRI bits of the original header and sets type 28
                // (FU-A), and the original type moves into the FU header.
                var fuIndicator = (byte) (nri | 28);

                var isEndOfFile = false;
                while (currentOffset < nu.Length)
                {
                    // The two extra bytes hold the FU indicator and the FU header.
                    using (var rtpPacketPayload = memoryStorage.CreateReferencedBytes(bytesPerPacket + 2))
                    {
                        var writeOffset = 0;
                        // Offset 1 means the first fragment, right after the stripped header byte,
                        // so it gets the start bit 0x80.
                        if (currentOffset == 1)
                        {
                            rtpPacketPayload[writeOffset++] = fuIndicator;
                            rtpPacketPayload[writeOffset++] = (byte) (0x80 | type);
                        }
                        else if (currentOffset + bytesPerPacket >= nu.Length)
                        {
                            // The last fragment gets the end bit 0x40. isEndOfFile turns true only
                            // on the last fragment and only when sendAll, so earlier fragments never carry it.
                            rtpPacketPayload[writeOffset++] = fuIndicator;
                            rtpPacketPayload[writeOffset++] = (byte) (0x40 | type);

                            isEndOfFile = sendAll;
                        }
                        else
                        {
                            rtpPacketPayload[writeOffset++] = fuIndicator;
                            rtpPacketPayload[writeOffset++] = type;
                        }

                        // Example: 3000 bytes at 1440 give fragments of 1440, 1440 and 119 bytes
                        // from offsets 1, 1441 and 2881, each with two header bytes added.
                        var payloadSize = bytesPerPacket;
                        if (nu.Length < currentOffset + bytesPerPacket)
                            payloadSize = nu.Length - currentOffset;
        
                        Buffer.BlockCopy(nu.Buffer, nu.Offset + currentOffset, rtpPacketPayload.Buffer, rtpPacketPayload.Offset + writeOffset, payloadSize);
                        writeOffset += payloadSize;

                        using (var payload = rtpPacketPayload.CreateSubReferencedBytes(0, writeOffset))
                        using (var rtpNalUnit = new RtpPacket(96, isEndOfFile, currentRtpSeqNumber,timestamp, 0, payload))
                            retval.Add(rtpNalUnit);
                    }
                    
                    currentRtpSeqNumber++;
                    currentOffset += bytesPerPacket;
                }
            }
            else
            {
                // The flag follows sendAll, as it does for the last fragment.
                using (var rtpNalUnit = new RtpPacket(96, sendAll, currentRtpSeqNumber, timestamp, 0, nu))
                    retval.Add(rtpNalUnit);

                currentRtpSeqNumber++;
            }

            return retval.CreateReferencedListCopy();
        }
    }
}
