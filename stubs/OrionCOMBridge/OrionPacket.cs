// Stand-in for the packet part of the Orion COM bridge library (Gardalor.OrionCOMPacket): the datagrams that the bridge
// program and Orion exchange. The wire layout is this stand-in's own (the library's is not to be had): a byte opcode,
// a byte packet count, then each packet as an Int32 camera number, a byte event and an Int64 local time (ticks).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Gardalor.OrionCOMPacket
{
    public enum OrionOpcode : byte
    {
        ClientInfoQuery = 1,
        ClientInfoResponse = 2,
        CmdExecConfirm = 3,
        CmdExecError = 4,
        MonitorCmd = 5,
        CameraCmd = 6,
        CameraStateQuery = 7,
        CameraStateResponse = 8,
        ServerIsClosing = 9,
        ClientEvent = 10
    }

    public enum OrionCameraEvent : byte
    {
        OnCameraConnected = 1,
        OnCameraDisconnected = 2,
        OnMDetectorAlarmBegin = 3,
        OnMDetectorAlarmEnd = 4,
        EnableMDetector = 5,
        DisableMDetector = 6,
        OnCameraRecordBegin = 7,
        OnCameraRecordEnd = 8,
        OnShowMonitor = 9,
        OnHideMonitor = 10,
        OnPTZCommand = 11
    }

    /// <summary>An event of a camera (or a command about it): the camera's Orion number, what, when.</summary>
    public class OrionEventPacket
    {
        public OrionEventPacket(int cameraId, OrionCameraEvent eventType, DateTime time)
        {
            CameraID = cameraId;
            EventType = eventType;
            Time = time;
        }

        public int CameraID { get; private set; }

        public OrionCameraEvent EventType { get; private set; }

        public DateTime Time { get; private set; }
    }

    public class OrionDatagram
    {
        private readonly List<OrionEventPacket> _packets = new List<OrionEventPacket>();

        public OrionDatagram(OrionOpcode opcode)
        {
            Opcode = opcode;
        }

        public OrionOpcode Opcode { get; private set; }

        /// <summary>Who sent a received datagram.</summary>
        public IPAddress SourceAddress { get; set; }

        public OrionEventPacket[] Packets
        {
            get { return _packets.ToArray(); }
        }

        public void AddPacket(OrionEventPacket packet)
        {
            _packets.Add(packet);
        }

        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((byte)Opcode);
                writer.Write((byte)_packets.Count);
                foreach (var packet in _packets)
                {
                    writer.Write(packet.CameraID);
                    writer.Write((byte)packet.EventType);
                    writer.Write(packet.Time.Ticks);
                }
                return stream.ToArray();
            }
        }

        /// <summary>The datagram in the bytes; an InvalidDataException when they hold none.</summary>
        public static OrionDatagram FromBytes(byte[] data, IPAddress sourceAddress)
        {
            try
            {
                using (var reader = new BinaryReader(new MemoryStream(data)))
                {
                    var datagram = new OrionDatagram((OrionOpcode)reader.ReadByte()) { SourceAddress = sourceAddress };
                    int count = reader.ReadByte();
                    for (int i = 0; i < count; i++)
                        datagram.AddPacket(new OrionEventPacket(reader.ReadInt32(), (OrionCameraEvent)reader.ReadByte(), new DateTime(reader.ReadInt64())));
                    return datagram;
                }
            }
            catch (EndOfStreamException e)
            {
                throw new InvalidDataException("A datagram cut short", e);
            }
        }
    }
}
