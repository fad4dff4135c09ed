using System;
using System.Globalization;
using System.IO;
using System.Text;
using Gardalor;

/// <summary>A source that gives one frame after another, null at its end.</summary>
internal interface IFrameSource
{
    ReusableArray<byte> Next();
}

/// <summary>
/// Reads the parts of a multipart/x-mixed-replace video stream as the gateway writes them
/// ("--myboundary", Content-Type, Timestamp, Content-Length, BinaryTimestamp, a blank line, then the data):
/// each Next gives the data of one part, and ContentType, DateTimeUtc and DateTimeBinary tell its headers.
/// </summary>
internal class FrameStreamReader : IFrameSource
{
    private readonly Stream _stream;

    public FrameStreamReader(Stream stream)
    {
        _stream = stream;
    }

    public string ContentType { get; private set; }

    /// <summary>The part's time as text (its Timestamp header).</summary>
    public string DateTimeUtc { get; private set; }

    /// <summary>The part's time as DateTime.ToBinary text (its BinaryTimestamp header).</summary>
    public string DateTimeBinary { get; private set; }

    ReusableArray<byte> IFrameSource.Next()
    {
        ContentType = null;
        DateTimeUtc = null;
        DateTimeBinary = null;
        int length = -1;
        string line;
        // Skip to the headers of the next part, then read them up to the blank line.
        while ((line = ReadLine()) != null && (line.Length == 0 || line.StartsWith("--", StringComparison.Ordinal)))
        {
        }
        for (; !string.IsNullOrEmpty(line); line = ReadLine())
        {
            var colon = line.IndexOf(':');
            if (colon < 0)
                continue;
            var name = line.Substring(0, colon).Trim();
            var value = line.Substring(colon + 1).Trim();
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                ContentType = value;
            else if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out length);
            else if (name.Equals("Timestamp", StringComparison.OrdinalIgnoreCase))
                DateTimeUtc = value;
            else if (name.Equals("BinaryTimestamp", StringComparison.OrdinalIgnoreCase))
                DateTimeBinary = value;
        }
        if (line == null || length < 0)
            return null;
        var data = new byte[length];
        int read = 0;
        while (read < length)
        {
            int n = _stream.Read(data, read, length - read);
            if (n == 0)
                return null;
            read += n;
        }
        return new ReusableArray<byte>(data);
    }

    private string ReadLine()
    {
        var line = new StringBuilder();
        int b;
        while ((b = _stream.ReadByte()) >= 0)
        {
            if (b == '\n')
                return line.ToString().TrimEnd('\r');
            line.Append((char)b);
        }
        return line.Length == 0 ? null : line.ToString();
    }
}
