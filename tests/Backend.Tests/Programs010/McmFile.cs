using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Gardalor;
using Gardalor.Config;

namespace Backend.Tests.Programs010
{
    /// <summary>Writes an .mcm file in the layout that McmReader reads (see its summary).</summary>
    internal sealed class McmFile
    {
        private readonly List<Tuple<Guid, string, RotationModes>> _tracks = new List<Tuple<Guid, string, RotationModes>>();
        private readonly MemoryStream _frames = new MemoryStream();

        public McmFile Track(Guid channelId, string name, RotationModes rotation = RotationModes.None)
        {
            _tracks.Add(Tuple.Create(channelId, name, rotation));
            return this;
        }

        public McmFile Frame(int track, FrameEncodingFormats encoding, DateTime timeUtc, byte[] data)
        {
            var w = new BinaryWriter(_frames, Encoding.UTF8, true);
            w.Write(track);
            w.Write((int)encoding);
            w.Write(timeUtc.Ticks);
            w.Write(0);
            w.Write(data.Length);
            w.Write(data);
            if (encoding == FrameEncodingFormats.G711U)
            {
                w.Write(8000);
                w.Write(16);
                w.Write(1);
            }
            return this;
        }

        public string Save()
        {
            string path = Path.Combine(Path.GetTempPath(), "player050-" + Guid.NewGuid().ToString("N") + ".mcm");
            using (var w = new BinaryWriter(File.Create(path), Encoding.UTF8))
            {
                w.Write(Encoding.ASCII.GetBytes("MCM1"));
                w.Write(_tracks.Count);
                foreach (var t in _tracks)
                {
                    w.Write(t.Item1.ToByteArray());
                    w.Write(t.Item2);
                    w.Write((int)t.Item3);
                }
                w.Write(_frames.ToArray());
            }
            return path;
        }
    }
}
