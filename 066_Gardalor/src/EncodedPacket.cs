/*
 * A byte range in Payload, given by Offset and Length, carried with separate ExtraData bytes and a
 * single flag byte.
 */
using System;

using Gardalor.Images;
using Gardalor.Sound;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Decoders.Dialogs;
using Zaldezo;

public struct EncodedPacket
{
    public byte[] Payload;
    public int Offset;
    public int Length;
    public byte[] ExtraData;
    public byte Flags;
}
