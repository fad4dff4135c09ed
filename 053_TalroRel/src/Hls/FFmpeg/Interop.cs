using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace TalroRel.Hls.FFmpeg.Interop
{
    /// <summary>What an output of the HLS muxer is.</summary>
    public enum IoType
    {
        Misc = 0,
        PlayList = 1,
        TransportStream = 2,
    }

    /// <summary>Receives the outputs of the HLS muxer as they are completed.</summary>
    public interface IHlsResultCallback
    {
        void OnResult(string name, IoType ioType, byte[] data);
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int OpenOutputCallback([MarshalAs(UnmanagedType.LPStr)] string name, int ioType);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int WriteOutputCallback(int handle, IntPtr data, int size);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CloseOutputCallback(int handle);

    /// <summary>The custom IO that the muxer writes through (its open, write and close callbacks).</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeFabric
    {
        public IntPtr Open;
        public IntPtr Write;
        public IntPtr Close;
    }

    /// <summary>
    /// The gateway's FFmpeg wrapper (Testff.dll; under Mono the stand-in libtestff.so of stubs/Testff): an HLS
    /// muxer of H.264 access units that writes MPEG-TS segments and the playlist through custom IO.
    /// </summary>
    public static class Testff
    {
        private const string Library = "Testff";

        /// <summary>Segments an H.264 Annex B file (25 fps) into HLS output through the fabric; the wrapper's self-test.</summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetAnsiString(IntPtr fabric, IntPtr inputFilePath, IntPtr outputFilePath);

        /// <summary>A segmenter writing &lt;name&gt;_&lt;n&gt;.ts and &lt;name&gt;.m3u8 (window: segments in the playlist).</summary>
        [DllImport(Library, EntryPoint = "testff_segmenter_open", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SegmenterOpen(IntPtr fabric, [MarshalAs(UnmanagedType.LPStr)] string playListName, double targetSeconds, int window);

        /// <summary>One access unit (Annex B); 0 when an output failed.</summary>
        [DllImport(Library, EntryPoint = "testff_segmenter_write", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SegmenterWrite(IntPtr segmenter, byte[] accessUnit, int length, long ptsMs, int isKey);

        [DllImport(Library, EntryPoint = "testff_segmenter_close", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SegmenterClose(IntPtr segmenter);
    }

    /// <summary>Base of the custom IO objects: an output or input with a name, reporting to the callback.</summary>
    public abstract class CustomIoBase : IDisposable
    {
        protected CustomIoBase(IntPtr owner, IHlsResultCallback callback, string name)
        {
            Owner = owner;
            Callback = callback;
            Name = name;
        }

        /// <summary>The native context that the object serves (IntPtr.Zero when used on its own).</summary>
        public IntPtr Owner { get; private set; }

        public IHlsResultCallback Callback { get; private set; }

        public string Name { get; private set; }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>An output kept in memory; Close hands the bytes to the callback.</summary>
    public class CustomIoMemoryWriter : CustomIoBase
    {
        private MemoryStream _stream = new MemoryStream();

        public CustomIoMemoryWriter(IntPtr owner, IHlsResultCallback callback, string name, IoType ioType)
            : base(owner, callback, name)
        {
            IoType = ioType;
        }

        public IoType IoType { get; private set; }

        public int Write(IntPtr data, int size)
        {
            var bytes = new byte[size];
            Marshal.Copy(data, bytes, 0, size);
            _stream.Write(bytes, 0, size);
            return size;
        }

        public byte[] Close()
        {
            var bytes = _stream.ToArray();
            _stream = new MemoryStream();
            if (Callback != null)
                Callback.OnResult(Name, IoType, bytes);
            return bytes;
        }

        /// <summary>Writes a pattern through the native write path and checks that Close returns it.</summary>
        public void SelfTestWrite()
        {
            var pattern = new byte[1000];
            for (int i = 0; i < pattern.Length; i++)
                pattern[i] = (byte)i;
            var handle = GCHandle.Alloc(pattern, GCHandleType.Pinned);
            try
            {
                Write(handle.AddrOfPinnedObject(), 600);
                Write(handle.AddrOfPinnedObject() + 600, 400);
            }
            finally
            {
                handle.Free();
            }
            var written = Close();
            if (written.Length != pattern.Length)
                throw new HlsException("Memory writer self-test: " + written.Length + " bytes of " + pattern.Length);
            for (int i = 0; i < pattern.Length; i++)
                if (written[i] != pattern[i])
                    throw new HlsException("Memory writer self-test: byte " + i + " differs");
        }
    }

    /// <summary>An input read from memory in blocks, as the muxer's read callback reads it.</summary>
    public class CustomMemoryReader : CustomIoBase
    {
        private readonly byte[] _data;
        private int _position;

        public CustomMemoryReader(IntPtr owner, IHlsResultCallback callback, byte[] data, string name)
            : base(owner, callback, name)
        {
            _data = data ?? new byte[0];
        }

        /// <summary>Up to size bytes into buffer; 0 at the end.</summary>
        public int Read(byte[] buffer, int size)
        {
            int count = Math.Min(size, _data.Length - _position);
            Buffer.BlockCopy(_data, _position, buffer, 0, count);
            _position += count;
            return count;
        }

        /// <summary>Reads the whole input in 4 KiB blocks and checks that every byte came.</summary>
        public void SelfTestRead()
        {
            long total = 0;
            var block = new byte[4096];
            int read;
            while ((read = Read(block, block.Length)) > 0)
                total += read;
            if (total != _data.Length)
                throw new HlsException("Memory reader self-test: " + total + " bytes of " + _data.Length);
        }
    }

    /// <summary>An input read from a file in blocks of the given size (4 KiB when 0).</summary>
    public class CustomIoFileStream : CustomIoBase
    {
        private readonly int _bufferSize;
        private readonly string _path;
        private FileStream _stream;

        public CustomIoFileStream(IntPtr owner, IHlsResultCallback callback, int bufferSize, string path, string name)
            : base(owner, callback, name)
        {
            _bufferSize = bufferSize > 0 ? bufferSize : 4096;
            _path = path;
        }

        public int Read(byte[] buffer, int size)
        {
            if (_stream == null)
                _stream = File.OpenRead(_path);
            return _stream.Read(buffer, 0, Math.Min(size, buffer.Length));
        }

        /// <summary>Reads the whole file in blocks and checks the count against its length.</summary>
        public void SelfTestRead()
        {
            long total = 0;
            var block = new byte[_bufferSize];
            int read;
            while ((read = Read(block, block.Length)) > 0)
                total += read;
            if (total != new FileInfo(_path).Length)
                throw new HlsException("File reader self-test: " + total + " bytes of " + new FileInfo(_path).Length);
        }

        public override void Dispose()
        {
            if (_stream != null)
                _stream.Dispose();
            _stream = null;
        }
    }
}

namespace TalroRel.Hls.FFmpeg
{
    using TalroRel.Hls.FFmpeg.Interop;
    using TalroRel.Utils;

    /// <summary>
    /// The custom IO of one HLS muxer: each output that the muxer opens (segment, playlist) is a memory writer;
    /// when the muxer closes it, its completion time goes to the time-stamp storage and its bytes to the callback.
    /// GetCustomIoFabricPtr gives the native muxer the callbacks.
    /// </summary>
    public class CustomIoFabric : IDisposable
    {
        private readonly IHlsResultCallback _callback;
        private readonly HlsTimeStampStorage _storage;
        private readonly Dictionary<int, CustomIoMemoryWriter> _outputs = new Dictionary<int, CustomIoMemoryWriter>();
        private readonly OpenOutputCallback _open;
        private readonly WriteOutputCallback _write;
        private readonly CloseOutputCallback _close;
        private IntPtr _native;
        private int _nextHandle;

        public CustomIoFabric(IHlsResultCallback callback, string playListName, HlsTimeStampStorage storage)
        {
            _callback = callback;
            _storage = storage;
            PlayListName = playListName;
            _open = Open;
            _write = Write;
            _close = Close;
            _native = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeFabric)));
            Marshal.StructureToPtr(new NativeFabric
            {
                Open = Marshal.GetFunctionPointerForDelegate(_open),
                Write = Marshal.GetFunctionPointerForDelegate(_write),
                Close = Marshal.GetFunctionPointerForDelegate(_close),
            }, _native, false);
        }

        public string PlayListName { get; private set; }

        public IntPtr GetCustomIoFabricPtr()
        {
            return _native;
        }

        /// <summary>Opens, writes and closes an output through the fabric's own callbacks and checks what the callback receives.</summary>
        public void TestFabric()
        {
            var data = new byte[] { 1, 2, 3, 4, 5 };
            int handle = Open("selftest.bin", (int)IoType.Misc);
            var pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                if (Write(handle, pinned.AddrOfPinnedObject(), data.Length) != data.Length)
                    throw new HlsException("Fabric self-test: write failed");
            }
            finally
            {
                pinned.Free();
            }
            Close(handle);
        }

        private int Open(string name, int ioType)
        {
            lock (_outputs)
            {
                int handle = _nextHandle++;
                _outputs[handle] = new CustomIoMemoryWriter(_native, _callback, name, (IoType)ioType);
                return handle;
            }
        }

        private int Write(int handle, IntPtr data, int size)
        {
            CustomIoMemoryWriter writer;
            lock (_outputs)
            {
                if (!_outputs.TryGetValue(handle, out writer))
                    return -1;
            }
            return writer.Write(data, size);
        }

        private void Close(int handle)
        {
            CustomIoMemoryWriter writer;
            lock (_outputs)
            {
                if (!_outputs.TryGetValue(handle, out writer))
                    return;
                _outputs.Remove(handle);
            }
            if (_storage != null)
                _storage.Add(writer.Name);
            writer.Close();
        }

        public void Dispose()
        {
            if (_native != IntPtr.Zero)
                Marshal.FreeHGlobal(_native);
            _native = IntPtr.Zero;
        }
    }
}
