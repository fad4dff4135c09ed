using System;
using System.Globalization;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Gardalor.ClientServer;
using Gardalor.PlatformDependent.SystemClock.Exceptions;

namespace Gardalor.PlatformDependent.SystemClock
{
    /// <summary>
    /// Sets the machine's clock: to a given UTC time, or to the time of another machine read with the TCP time
    /// protocol (RFC 868, port 37). Setting the clock needs the rights of an administrator.
    /// </summary>
    public class SystemClockService
    {
        public const int TimeProtocolPort = 37;

        private static readonly DateTime TimeProtocolEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Reads the time of <paramref name="host"/> and sets this machine's clock to it.</summary>
        public void SynchronizeTimeTcp(string host)
        {
            DateTime utc;
            try
            {
                utc = ReadTimeTcp(host, TimeProtocolPort);
            }
            catch (Exception e)
            {
                throw new SynchronizeSystemTimeException("Cannot read the time of " + host, e);
            }
            SetTimeUtcCross(utc);
        }

        /// <summary>The time that a time-protocol server on <paramref name="host"/> reports.</summary>
        public static DateTime ReadTimeTcp(string host, int port)
        {
            using (var client = new TcpClient())
            {
                client.ReceiveTimeout = 5000;
                client.Connect(host, port);
                var stream = client.GetStream();
                var bytes = new byte[4];
                int read = 0;
                while (read < 4)
                {
                    int n = stream.Read(bytes, read, 4 - read);
                    if (n == 0)
                        throw new SocketException((int)SocketError.ConnectionReset);
                    read += n;
                }
                uint seconds = (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
                return TimeProtocolEpoch.AddSeconds(seconds);
            }
        }

        /// <summary>Sets the machine's clock, on Windows through the system call, elsewhere with date(1).</summary>
        public void SetTimeUtcCross(DateTime utc)
        {
            utc = utc.ToUniversalTime();
            try
            {
                if (SystemControlService.IsWindows)
                {
                    var time = new SYSTEMTIME
                    {
                        Year = (ushort)utc.Year, Month = (ushort)utc.Month, Day = (ushort)utc.Day,
                        Hour = (ushort)utc.Hour, Minute = (ushort)utc.Minute, Second = (ushort)utc.Second,
                        Milliseconds = (ushort)utc.Millisecond,
                    };
                    if (!SetSystemTime(ref time))
                        throw new SynchronizeSystemTimeException("SetSystemTime failed: " + Marshal.GetLastWin32Error());
                }
                else
                {
                    var seconds = (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                    SystemControlService.Run("date", "-u -s @" + seconds.ToString(CultureInfo.InvariantCulture));
                }
            }
            catch (SynchronizeSystemTimeException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SynchronizeSystemTimeException("Cannot set the clock", e);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public ushort Year;
            public ushort Month;
            public ushort DayOfWeek;
            public ushort Day;
            public ushort Hour;
            public ushort Minute;
            public ushort Second;
            public ushort Milliseconds;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetSystemTime(ref SYSTEMTIME time);
    }
}

namespace Gardalor.PlatformDependent.SystemClock.Exceptions
{
    /// <summary>The clock could not be read or set.</summary>
    [Serializable]
    public class SynchronizeSystemTimeException : Exception
    {
        public SynchronizeSystemTimeException(string message) : base(message) { }

        public SynchronizeSystemTimeException(string message, Exception inner) : base(message, inner) { }

        protected SynchronizeSystemTimeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
