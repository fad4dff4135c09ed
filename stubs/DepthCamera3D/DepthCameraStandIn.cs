// Stand-in for the 3D people-counting camera (a depth sensor that counts people itself) that 056_part's DeviceClient
// talks to over TCP: the device cannot be had here, so this plays people given as tracks (positions and heights
// frame by frame) and speaks the camera's text protocol on 127.0.0.1, counting from those tracks as the camera
// counts from its depth frames.
//
// Protocol (UTF-8 text; every message starts with '!', fields end with '#'):
//   client -> camera: !a#<md5 of password, lower-case hex; empty for no password>#   log in
//                     !s#<min height mm>#<x1>;<y1>#<x2>;<y2>#[<w>;<h>;<zone cells, one digit each, row by row>]
//                     !ev#+# / !ev#-#   send / stop sending data     !ed#+# / !ed#-#   counters being edited
//                     !e#   counters to zero     !h#   heartbeat     !c#   close
//   camera -> client: !a#+# / !a#-#   login taken / refused     !p#   ping (also once a second)
//                     !s#<min height>#<x1>;<y1>#<x2>;<y2>#   the settings it counts with
//                     !h#<min height>#   the smallest height it counts at the line
//                     !dm#<w>;<h>#<base64 of zlib of "n n n ...">#   how many track points fell in each cell of a
//                                                                     w x h grid of the frame
//                     !c#<in>#<out>#   its counters (after a change)
//                     !v#<n>#<id;k;x;y;...>#<m>#<k;x;y;...>#   the people's paths and outlines, each frame
// A person is counted when the step between two frames of their track crosses the line, they are at least the
// minimum height, and (with a zone) their new place is in a zone cell: "in" when they cross to the side of the
// line's normal (-dy, dx) (downwards for a line drawn left to right), "out" the other way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace DepthCamera3D
{
    /// <summary>One person in one frame: where (fractions of the frame) and how tall (mm).</summary>
    public struct TrackPoint
    {
        public int Id;
        public double X;
        public double Y;
        public int HeightMm;
    }

    public class TrackFrame
    {
        public List<TrackPoint> People { get; } = new List<TrackPoint>();

        /// <summary>One line a frame: "id:x,y,heightMm" for each person, separated by spaces.</summary>
        public static List<TrackFrame> Parse(IEnumerable<string> lines)
        {
            var frames = new List<TrackFrame>();
            foreach (var line in lines)
            {
                var frame = new TrackFrame();
                foreach (var item in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var idAndRest = item.Split(':');
                    var values = idAndRest[1].Split(',');
                    frame.People.Add(new TrackPoint
                    {
                        Id = int.Parse(idAndRest[0], CultureInfo.InvariantCulture),
                        X = double.Parse(values[0], CultureInfo.InvariantCulture),
                        Y = double.Parse(values[1], CultureInfo.InvariantCulture),
                        HeightMm = int.Parse(values[2], CultureInfo.InvariantCulture)
                    });
                }
                frames.Add(frame);
            }
            return frames;
        }
    }

    public sealed class DepthCameraStandIn : IDisposable
    {
        public const int DefaultPort = 12345;
        private const int LayoutWidth = 16, LayoutHeight = 12, PathLength = 10;

        private readonly string _passwordHash;
        private readonly List<TrackFrame> _frames;
        private readonly TimeSpan _frameInterval;
        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly object _sync = new object();

        // What the client set, and the counting state.
        private short _minHeight;
        private double _x1, _y1 = 0.5, _x2 = 1, _y2 = 0.5;
        private int[,] _zone;
        private bool _sending, _settingsSet, _loggedIn;
        private long _in, _out;
        private int _nextFrame;
        private readonly Dictionary<int, List<TrackPoint>> _paths = new Dictionary<int, List<TrackPoint>>();

        /// <summary>What the camera does, for the one who runs it.</summary>
        public event Action<string> Log;

        /// <summary>Commands received, in order (without their '!').</summary>
        public List<string> Received { get; } = new List<string>();

        public DepthCameraStandIn(string password, List<TrackFrame> frames, int port = DefaultPort, TimeSpan? frameInterval = null)
        {
            _passwordHash = Md5(password);
            _frames = frames;
            _frameInterval = frameInterval ?? TimeSpan.FromMilliseconds(50);
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public long InCount { get { lock (_sync) return _in; } }

        public long OutCount { get { lock (_sync) return _out; } }

        /// <summary>True once every frame of the tracks has been played.</summary>
        public bool Played { get { lock (_sync) return _nextFrame >= _frames.Count; } }

        public void Start()
        {
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "3D camera stand-in" }.Start();
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                using (client)
                    Serve(client);
            }
        }

        private void Serve(TcpClient client)
        {
            lock (_sync)
            {
                _loggedIn = _sending = false;
            }
            var stream = client.GetStream();
            var reader = new Thread(() => ReadCommands(client, stream)) { IsBackground = true };
            reader.Start();
            var lastPing = DateTime.UtcNow;
            while (!_stop.IsCancellationRequested && reader.IsAlive)
            {
                string frameMessages = null;
                lock (_sync)
                {
                    if (_loggedIn && _sending && _settingsSet && _nextFrame < _frames.Count)
                        frameMessages = PlayFrame(_frames[_nextFrame++]);
                }
                if (frameMessages != null)
                    Send(stream, frameMessages);
                if (DateTime.UtcNow - lastPing > TimeSpan.FromSeconds(1))
                {
                    lastPing = DateTime.UtcNow;
                    if (_loggedIn)
                        Send(stream, "!p#");
                }
                Thread.Sleep(_frameInterval);
            }
        }

        private void ReadCommands(TcpClient client, NetworkStream stream)
        {
            var buffer = new byte[4096];
            try
            {
                int read;
                // The client writes each command (or a few together) at once, so what one read gives is whole.
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    var text = Encoding.UTF8.GetString(buffer, 0, read);
                    foreach (var command in text.Split(new[] { '!' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!Handle(stream, command))
                        {
                            client.Close();
                            return;
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>False when the connection ends.</summary>
        private bool Handle(NetworkStream stream, string command)
        {
            lock (Received)
                Received.Add(command);
            Log?.Invoke("<- !" + command);
            var fields = command.Split('#');
            switch (fields[0])
            {
                case "a":
                    bool taken = fields.Length > 1 && fields[1] == _passwordHash;
                    lock (_sync)
                        _loggedIn = taken;
                    Send(stream, taken ? "!a#+#!p#" : "!a#-#");
                    return taken;
                case "c":
                    return false;
            }
            if (!_loggedIn)
                return true;
            switch (fields[0])
            {
                case "s":
                    string reply;
                    lock (_sync)
                    {
                        ApplySettings(fields);
                        reply = SettingsMessage() + $"!h#{_minHeight}#" + LayoutMessage() + CountersMessage();
                    }
                    Send(stream, reply);
                    break;
                case "ev":
                    lock (_sync)
                        _sending = fields.Length > 1 && fields[1] == "+";
                    break;
                case "e":
                    lock (_sync)
                    {
                        _in = _out = 0;
                        reply = CountersMessage();
                    }
                    Send(stream, reply);
                    break;
                case "h":
                    Send(stream, "!p#");
                    break;
            }
            return true;
        }

        private void ApplySettings(string[] fields)
        {
            _minHeight = short.Parse(fields[1], CultureInfo.InvariantCulture);
            var p1 = fields[2].Split(';');
            var p2 = fields[3].Split(';');
            _x1 = double.Parse(p1[0], CultureInfo.InvariantCulture);
            _y1 = double.Parse(p1[1], CultureInfo.InvariantCulture);
            _x2 = double.Parse(p2[0], CultureInfo.InvariantCulture);
            _y2 = double.Parse(p2[1], CultureInfo.InvariantCulture);
            _zone = null;
            if (fields.Length > 4 && fields[4].Length > 0)
            {
                var zone = fields[4].Split(';');
                int w = int.Parse(zone[0], CultureInfo.InvariantCulture), h = int.Parse(zone[1], CultureInfo.InvariantCulture);
                _zone = new int[h, w];
                for (int i = 0; i < w * h; i++)
                    _zone[i / w, i % w] = zone[2][i] - '0';
            }
            _settingsSet = true;
        }

        /// <summary>Counts the frame's crossings and gives the messages it makes.</summary>
        private string PlayFrame(TrackFrame frame)
        {
            var messages = new StringBuilder();
            long inBefore = _in, outBefore = _out;
            var seen = new HashSet<int>();
            foreach (var person in frame.People)
            {
                seen.Add(person.Id);
                if (!_paths.TryGetValue(person.Id, out var path))
                    _paths[person.Id] = path = new List<TrackPoint>();
                if (path.Count > 0)
                    Count(path[path.Count - 1], person);
                path.Add(person);
                if (path.Count > PathLength)
                    path.RemoveAt(0);
            }
            foreach (var gone in _paths.Keys.Where(id => !seen.Contains(id)).ToList())
                _paths.Remove(gone);
            if (_in != inBefore || _out != outBefore)
                messages.Append(CountersMessage());
            messages.Append(VisualsMessage());
            return messages.ToString();
        }

        private void Count(TrackPoint from, TrackPoint to)
        {
            if (to.HeightMm < _minHeight || !InZone(to))
                return;
            double dx = _x2 - _x1, dy = _y2 - _y1;
            // Side of each place: whether its offset from the line's start on the normal (-dy, dx) is positive (a place
            // on the line is on the other side).
            bool inSideFrom = -(from.X - _x1) * dy + (from.Y - _y1) * dx > 0;
            bool inSideTo = -(to.X - _x1) * dy + (to.Y - _y1) * dx > 0;
            if (inSideFrom == inSideTo)
                return;
            // The step must cross the segment itself, not the line beyond its ends.
            double sx = to.X - from.X, sy = to.Y - from.Y;
            double denominator = sx * dy - sy * dx;
            if (denominator == 0)
                return;
            double t = ((_x1 - from.X) * dy - (_y1 - from.Y) * dx) / denominator;
            double u = ((_x1 - from.X) * sy - (_y1 - from.Y) * sx) / denominator;
            if (t < 0 || t > 1 || u < 0 || u > 1)
                return;
            if (inSideTo)
                _in++;
            else
                _out++;
        }

        private bool InZone(TrackPoint p)
        {
            if (_zone == null)
                return true;
            int h = _zone.GetLength(0), w = _zone.GetLength(1);
            int row = Math.Min(h - 1, Math.Max(0, (int)(p.Y * h))), column = Math.Min(w - 1, Math.Max(0, (int)(p.X * w)));
            return _zone[row, column] != 0;
        }

        private string CountersMessage() => $"!c#{_in}#{_out}#";

        private string SettingsMessage() => string.Format(CultureInfo.InvariantCulture, "!s#{0}#{1:0.0000};{2:0.0000}#{3:0.0000};{4:0.0000}#", _minHeight, _x1, _y1, _x2, _y2);

        private string VisualsMessage()
        {
            var paths = new StringBuilder();
            var outlines = new StringBuilder();
            foreach (var entry in _paths)
            {
                paths.Append(entry.Key).Append(';').Append(entry.Value.Count);
                foreach (var p in entry.Value)
                    paths.Append(string.Format(CultureInfo.InvariantCulture, ";{0:0.0000};{1:0.0000}", Clamp(p.X), Clamp(p.Y)));
                paths.Append(';');
                // The outline: a small box round the person's last place.
                var last = entry.Value[entry.Value.Count - 1];
                outlines.Append("4");
                foreach (var corner in new[] { (-1, -1), (1, -1), (1, 1), (-1, 1) })
                    outlines.Append(string.Format(CultureInfo.InvariantCulture, ";{0:0.0000};{1:0.0000}",
                        Clamp(last.X + corner.Item1 * 0.02), Clamp(last.Y + corner.Item2 * 0.04)));
                outlines.Append(';');
            }
            return $"!v#{_paths.Count}#{paths.ToString().TrimEnd(';')}#{_paths.Count}#{outlines.ToString().TrimEnd(';')}#";
        }

        private static double Clamp(double v) => Math.Min(1, Math.Max(0, v));

        private string LayoutMessage()
        {
            var cells = new short[LayoutWidth * LayoutHeight];
            foreach (var frame in _frames)
                foreach (var p in frame.People)
                {
                    int row = Math.Min(LayoutHeight - 1, (int)(Clamp(p.Y) * LayoutHeight));
                    int column = Math.Min(LayoutWidth - 1, (int)(Clamp(p.X) * LayoutWidth));
                    cells[row * LayoutWidth + column]++;
                }
            var text = Encoding.UTF8.GetBytes(string.Join(" ", cells));
            return $"!dm#{LayoutWidth};{LayoutHeight}#{Convert.ToBase64String(ZlibCompress(text))}#";
        }

        private void Send(NetworkStream stream, string text)
        {
            Log?.Invoke("-> " + text);
            var bytes = Encoding.UTF8.GetBytes(text);
            try
            {
                lock (stream)
                    stream.Write(bytes, 0, bytes.Length);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static string Md5(string password)
        {
            if (string.IsNullOrEmpty(password))
                return string.Empty;
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
        }

        /// <summary>A zlib stream: header, deflate data, Adler-32 of the data.</summary>
        private static byte[] ZlibCompress(byte[] data)
        {
            var output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                deflate.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            foreach (var d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = (b << 16) | a;
            output.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
            return output.ToArray();
        }
    }
}
