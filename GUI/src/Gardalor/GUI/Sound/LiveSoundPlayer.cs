using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Gardalor.GUI.Sound
{
    /// <summary>
    /// A viewer's channel sound to the computer's speakers: 16-bit PCM portions played through the system's wave-out
    /// API at the volume asked (0 to 100, applied to the samples). The device opens at the first portion's rate and
    /// channels. Where the system has no wave-out (Mono on Linux) the first portion fails with that error.
    /// </summary>
    public class LiveSoundPlayer : IDisposable
    {
        private readonly object _lock = new object();
        private readonly List<Buffer> _queued = new List<Buffer>();
        private IntPtr _device;
        private volatile int _volume;
        private bool _disposed;

        public LiveSoundPlayer(int volume)
        {
            Volume = volume;
        }

        /// <summary>The volume, 0 (silent) to 100 (as received).</summary>
        public int Volume
        {
            get { return _volume; }
            set { _volume = Math.Max(0, Math.Min(100, value)); }
        }

        /// <summary>Queues a portion of PCM (16-bit little-endian, interleaved) for the speakers.</summary>
        public void Play(IReferencedBytes pcm, int samplesPerSecond, int channels)
        {
            if (pcm == null || pcm.Length < 2)
                return;
            lock (_lock)
            {
                if (_disposed)
                    return;
                if (_device == IntPtr.Zero)
                    Open(samplesPerSecond > 0 ? samplesPerSecond : 8000, channels > 0 ? channels : 1);
                ReleaseDone();
                var buffer = new Buffer(Scale(pcm, Volume));
                Check(waveOutPrepareHeader(_device, buffer.Header, HeaderSize));
                _queued.Add(buffer);
                Check(waveOutWrite(_device, buffer.Header, HeaderSize));
            }
        }

        private void Open(int rate, int channels)
        {
            var format = new WaveFormat
            {
                FormatTag = 1,
                Channels = (short)channels,
                SamplesPerSec = rate,
                BitsPerSample = 16,
                BlockAlign = (short)(2 * channels),
                AvgBytesPerSec = rate * 2 * channels
            };
            Check(waveOutOpen(out _device, -1, ref format, IntPtr.Zero, IntPtr.Zero, 0));
        }

        /// <summary>The samples at the volume asked.</summary>
        private static byte[] Scale(IReferencedBytes pcm, int volume)
        {
            var result = new byte[pcm.Length & ~1];
            for (int i = 0; i < result.Length; i += 2)
            {
                int sample = (short)(pcm.Buffer[pcm.Offset + i] | (pcm.Buffer[pcm.Offset + i + 1] << 8)) * volume / 100;
                result[i] = (byte)sample;
                result[i + 1] = (byte)(sample >> 8);
            }
            return result;
        }

        /// <summary>Frees the buffers that the device has played.</summary>
        private void ReleaseDone()
        {
            for (int i = _queued.Count - 1; i >= 0; i--)
            {
                if (!_queued[i].IsDone)
                    continue;
                waveOutUnprepareHeader(_device, _queued[i].Header, HeaderSize);
                _queued[i].Free();
                _queued.RemoveAt(i);
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                if (_disposed)
                    return;
                _disposed = true;
                if (_device != IntPtr.Zero)
                {
                    waveOutReset(_device);
                    foreach (var buffer in _queued)
                        waveOutUnprepareHeader(_device, buffer.Header, HeaderSize);
                    waveOutClose(_device);
                    _device = IntPtr.Zero;
                }
                _queued.ForEach(b => b.Free());
                _queued.Clear();
            }
        }

        private static void Check(int result)
        {
            if (result != 0)
                throw new GardalorException("Wave-out error " + result);
        }

        /// <summary>A portion pinned for the device, with its wave header.</summary>
        private sealed class Buffer
        {
            private GCHandle _data;

            public Buffer(byte[] data)
            {
                _data = GCHandle.Alloc(data, GCHandleType.Pinned);
                Header = Marshal.AllocHGlobal(HeaderSize);
                Marshal.StructureToPtr(new WaveHeader { Data = _data.AddrOfPinnedObject(), BufferLength = data.Length }, Header, false);
            }

            public IntPtr Header { get; private set; }

            public bool IsDone
            {
                get { return (((WaveHeader)Marshal.PtrToStructure(Header, typeof(WaveHeader))).Flags & WhdrDone) != 0; }
            }

            public void Free()
            {
                Marshal.FreeHGlobal(Header);
                _data.Free();
            }
        }

        private const int WhdrDone = 1;

        private static readonly int HeaderSize = Marshal.SizeOf(typeof(WaveHeader));

        [DllImport("winmm.dll")]
        private static extern int waveOutOpen(out IntPtr handle, int deviceId, ref WaveFormat format, IntPtr callback, IntPtr instance, int flags);

        [DllImport("winmm.dll")]
        private static extern int waveOutPrepareHeader(IntPtr handle, IntPtr header, int size);

        [DllImport("winmm.dll")]
        private static extern int waveOutUnprepareHeader(IntPtr handle, IntPtr header, int size);

        [DllImport("winmm.dll")]
        private static extern int waveOutWrite(IntPtr handle, IntPtr header, int size);

        [DllImport("winmm.dll")]
        private static extern int waveOutReset(IntPtr handle);

        [DllImport("winmm.dll")]
        private static extern int waveOutClose(IntPtr handle);
    }
}
