using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace InputControllers.Microdigital.PelcoD
{
    /// <summary>
    /// One Pelco-D frame as it came from the port: sync byte, address, two command bytes, two data
    /// bytes and the checksum.
    /// </summary>
    public class ReceivedFrame
    {
        public const int Length = 7;

        private readonly byte[] _bytes;

        public ReceivedFrame(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte this[int index]
        {
            get { return _bytes[index]; }
        }
    }

    public class DataReceivedEventArgs : EventArgs
    {
        public DataReceivedEventArgs(ReceivedFrame bytes)
        {
            Bytes = bytes;
        }

        public ReceivedFrame Bytes { get; private set; }
    }

    /// <summary>
    /// A serial line that a keyboard writes Pelco-D frames to: while open, a reader thread cuts
    /// the incoming bytes into frames of ReceivedFrame.Length and raises BytesReceived for each.
    /// </summary>
    public abstract class SerialLink
    {
        private Stream _stream;
        private Thread _reader;
        private volatile bool _open;

        public event EventHandler<DataReceivedEventArgs> BytesReceived;

        protected string PortName { get; set; }

        protected int BaudRate { get; set; }

        /// <summary>Opens the line and returns the stream of its incoming bytes.</summary>
        protected abstract Stream OpenStream();

        protected abstract void CloseStream(Stream stream);

        public void OpenPort()
        {
            _stream = OpenStream();
            _open = true;
            _reader = new Thread(ReadFrames) { IsBackground = true, Name = "SerialLink " + PortName };
            _reader.Start(_stream);
        }

        public void ClosePort()
        {
            _open = false;
            var stream = _stream;
            _stream = null;
            if (stream != null)
                CloseStream(stream);
            if (_reader != null && _reader != Thread.CurrentThread)
                _reader.Join(1000);
            _reader = null;
        }

        private void ReadFrames(object state)
        {
            var stream = (Stream)state;
            var frame = new byte[ReceivedFrame.Length];
            int filled = 0;
            try
            {
                while (_open)
                {
                    int read = stream.Read(frame, filled, frame.Length - filled);
                    if (read <= 0)
                        break;
                    filled += read;
                    if (filled < frame.Length)
                        continue;
                    filled = 0;
                    var handler = BytesReceived;
                    if (handler != null)
                        handler(this, new DataReceivedEventArgs(new ReceivedFrame((byte[])frame.Clone())));
                }
            }
            catch (Exception ex)
            {
                // Closing the port ends a blocked read with an exception.
                if (_open)
                    LogHub.Logger.LogException(ex, "Error while reading COM port " + PortName);
            }
        }
    }

    /// <summary>
    /// The serial line of one COM port at the given speed (8 data bits, no parity, one stop bit).
    /// Under Mono on Unix a line without modem-control lines (a pseudo-terminal) can't be opened
    /// as a serial port; it is then read as the device file it is, in the mode its owner set.
    /// </summary>
    public class ComPortConfig : SerialLink
    {
        private SerialPort _port;

        public void Initialize(string portName, int baudRate)
        {
            PortName = portName;
            BaudRate = baudRate;
        }

        protected override Stream OpenStream()
        {
            _port = new SerialPort(PortName, BaudRate, Parity.None, 8, StopBits.One);
            try
            {
                _port.Open();
                return _port.BaseStream;
            }
            catch (IOException) when (Environment.OSVersion.Platform == PlatformID.Unix && File.Exists(PortName))
            {
                _port = null;
                return new FileStream(PortName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            }
        }

        protected override void CloseStream(Stream stream)
        {
            if (_port != null)
                _port.Close();
            else
                stream.Dispose();
            _port = null;
        }
    }
}
