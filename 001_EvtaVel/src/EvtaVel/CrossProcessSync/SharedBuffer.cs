using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;

namespace EvtaVel.CrossProcessSync
{
    /// <summary>
    /// A one-slot buffer that two processes share under a name: the writing side creates it, the reading side opens
    /// it and gets WaitHandleCannotBeOpenedException while it does not exist. It is a memory-mapped file in /dev/shm
    /// (the temp folder where there is none), as named shared memory and events do not reach other processes under
    /// Mono. Its first word says whether the slot holds a message, the second how many bytes follow; each side
    /// polls the first word for the state it waits for.
    /// </summary>
    public class SharedBuffer<T> : IDisposable
    {
        private const int Empty = 0;
        private const int Full = 1;
        private const int HeaderSize = 2 * sizeof(int);

        private static readonly string Folder = Directory.Exists("/dev/shm") ? "/dev/shm" : Path.GetTempPath();

        private readonly string _path;
        private readonly SharedBufferDirection _direction;
        private readonly MemoryMappedFile _file;
        private readonly MemoryMappedViewAccessor _view;
        private readonly unsafe byte* _memory;

        public unsafe SharedBuffer(string name, SharedBufferDirection direction, int size)
        {
            _path = Path.Combine(Folder, name);
            _direction = direction;
            if (direction == SharedBufferDirection.Writing)
            {
                // Made under another name and renamed, so that a reader never opens it half made.
                string made = _path + "." + Process.GetCurrentProcess().Id + ".new";
                File.Delete(_path);
                _file = MemoryMappedFile.CreateFromFile(made, FileMode.Create, null, HeaderSize + size);
                File.Move(made, _path);
            }
            else
            {
                try
                {
                    _file = MemoryMappedFile.CreateFromFile(_path, FileMode.Open, null, 0);
                }
                catch (FileNotFoundException)
                {
                    throw new WaitHandleCannotBeOpenedException(name);
                }
            }
            _view = _file.CreateViewAccessor();
            byte* memory = null;
            _view.SafeMemoryMappedViewHandle.AcquirePointer(ref memory);
            _memory = memory;
        }

        private unsafe int State
        {
            get { return Volatile.Read(ref *(int*) _memory); }
            set { Volatile.Write(ref *(int*) _memory, value); }
        }

        private unsafe int Length
        {
            get { return *(int*) (_memory + sizeof(int)); }
            set { *(int*) (_memory + sizeof(int)) = value; }
        }

        private void WaitFor(int state, int timeout)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (State != state)
            {
                if (timeout >= 0 && waited.ElapsedMilliseconds >= timeout)
                {
                    throw new TimeoutException(Path.GetFileName(_path));
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>Waits (timeout in ms, -1: for ever) for a message, hands it to process and frees the slot.</summary>
        public unsafe void ReadAndProcessBytes(int timeout, Action<byte[], int> process)
        {
            WaitFor(Full, timeout);
            try
            {
                int length = Length;
                byte[] data = new byte[length];
                Marshal.Copy((IntPtr) (_memory + HeaderSize), data, 0, length);
                process(data, length);
            }
            finally
            {
                State = Empty;
            }
        }

        /// <summary>Waits for a message and returns its length; data holds it.</summary>
        public int ReadBytes(out byte[] data, int timeout)
        {
            byte[] read = null;
            ReadAndProcessBytes(timeout, (bytes, length) => read = bytes);
            data = read;
            return read.Length;
        }

        /// <summary>Waits until the reader has taken the previous message, then puts count bytes of buffer in the slot.</summary>
        public unsafe void WriteBytes(byte[] buffer, int offset, int count, int timeout)
        {
            if (count > _view.Capacity - HeaderSize)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }
            WaitFor(Empty, timeout);
            Marshal.Copy(buffer, offset, (IntPtr) (_memory + HeaderSize), count);
            Length = count;
            State = Full;
        }

        public void Dispose()
        {
            _view.SafeMemoryMappedViewHandle.ReleasePointer();
            _view.Dispose();
            _file.Dispose();
            if (_direction == SharedBufferDirection.Writing)
            {
                File.Delete(_path);
            }
        }
    }
}
