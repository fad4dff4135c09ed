using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using EvtaVel.CrossProcessSync;
using Xunit;

namespace Backend.Tests.DecoderWorker001
{
    /// <summary>
    /// The launching side of the decoder worker: it makes the command pool and the input of one session, starts
    /// 001_EvtaVel.exe on the pool under Mono and talks to the session through its shared buffers.
    /// </summary>
    internal sealed class DecoderWorker : IDisposable
    {
        public const int AddSession = 0, RemoveSession = 1, CloseProcess = 2;

        private readonly SharedBuffer<byte[]> _pool;
        public readonly Process Process;
        public readonly Guid SessionId = Guid.NewGuid();
        private readonly SharedBuffer<byte[]> _input;

        public DecoderWorker(bool makePool = true)
        {
            Guid poolId = Guid.NewGuid();
            if (makePool)
            {
                _pool = new SharedBuffer<byte[]>("McInvokePool_" + poolId.ToString("N"), SharedBufferDirection.Writing, 1024);
                // The session's input is made before AddSession, as the worker opens it on that command.
                _input = new SharedBuffer<byte[]>(SessionName(SessionId) + "_r", SharedBufferDirection.Writing, 2097152);
            }
            string exe = typeof(SharedBuffer<>).Assembly.Location;
            Process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {poolId}") { UseShellExecute = false });
        }

        public void Send(int command, Guid sessionId)
        {
            byte[] packet = new byte[20];
            BitConverter.GetBytes(command).CopyTo(packet, 0);
            sessionId.ToByteArray().CopyTo(packet, 4);
            SendRaw(packet);
        }

        public void SendRaw(byte[] packet) => _pool.WriteBytes(packet, 0, packet.Length, 10000);

        /// <summary>Sends AddSession and opens the session's output, which the worker makes when it starts the session.</summary>
        public SharedBuffer<byte[]> StartSession()
        {
            Send(AddSession, SessionId);
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new SharedBuffer<byte[]>(SessionName(SessionId) + "_w", SharedBufferDirection.Reading, 3145728);
                }
                catch (WaitHandleCannotBeOpenedException) when (attempt < 500)
                {
                    Thread.Sleep(20);
                }
            }
        }

        public void SendFrame(byte[] frame) => _input.WriteBytes(frame, 0, frame.Length, 10000);

        public byte[] Decode(SharedBuffer<byte[]> output, byte[] jpeg)
        {
            SendFrame(jpeg);
            output.ReadBytes(out byte[] frame, 10000);
            return frame;
        }

        public static bool OutputExists(Guid sessionId) =>
            File.Exists(Path.Combine(Directory.Exists("/dev/shm") ? "/dev/shm" : Path.GetTempPath(), SessionName(sessionId) + "_w"));

        private static string SessionName(Guid sessionId) => "McInvokeSession_" + sessionId.ToString("N");

        /// <summary>A 32x16 JPEG (4:2:0): the left half red, the right half blue.</summary>
        public static byte[] RedBlueJpeg()
        {
            using (var bitmap = new Bitmap(32, 16))
            using (var stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.FillRectangle(Brushes.Red, 0, 0, 16, 16);
                    g.FillRectangle(Brushes.Blue, 16, 0, 16, 16);
                }
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        /// <summary>A uniform mid-grey JPEG of the given size (multiples of 8) in 4:4:4 YCbCr: every block has DC 0
        /// and no AC, coded with one-symbol Huffman tables as 2 zero bits.</summary>
        public static byte[] GreyJpeg444(int width, int height)
        {
            var jpeg = new MemoryStream();
            jpeg.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xDB, 0, 67, 0 }, 0, 7);
            for (int i = 0; i < 64; i++)
                jpeg.WriteByte(1);
            jpeg.Write(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width,
                3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0 }, 0, 19);
            var dht = new byte[40];
            new byte[] { 0xFF, 0xC4, 0, 38, 0x00, 1 }.CopyTo(dht, 0);
            new byte[] { 0x10, 1 }.CopyTo(dht, 22);
            jpeg.Write(dht, 0, dht.Length);
            jpeg.Write(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0, 2, 0, 3, 0, 0, 63, 0 }, 0, 14);
            int scanBytes = width / 8 * (height / 8) * 3 * 2 / 8;
            jpeg.Write(new byte[scanBytes], 0, scanBytes);
            jpeg.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
            return jpeg.ToArray();
        }

        public int WaitForExit()
        {
            Assert.True(Process.WaitForExit(20000), "the worker did not end");
            return Process.ExitCode;
        }

        public void Dispose()
        {
            if (!Process.HasExited)
            {
                Process.Kill();
            }
            Process.Dispose();
            _input?.Dispose();
            _pool?.Dispose();
        }
    }
}
