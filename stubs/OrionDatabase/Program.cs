// Stand-in for the MS SQL Server of the security system whose event log 020_OrionPlugin polls.
// It speaks enough TDS 7.4 on a loopback TCP port for the framework's SqlClient: pre-login (no
// encryption), login (any user), and queries of the form
//     SELECT col, col, ... FROM dbo.pLogData WHERE col > @param ORDER BY col
// sent as a parameterised RPC (sp_executesql) or as a plain batch without parameters. The table is
// a tab-separated file (first line: column names; an empty field is NULL), read again for every
// query, so rows added to it show up in the next poll.
//
//   OrionDatabase.exe <table file> [port]     prints "port N" once it listens (port 0: any free one)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: OrionDatabase.exe <table file> [port]");
            return 2;
        }
        var table = new PLogDataTable(args[0]);
        var listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 0);
        listener.Start();
        Console.WriteLine("port " + ((IPEndPoint)listener.LocalEndpoint).Port);
        Console.Out.Flush();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new TdsSession(client, table).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>The columns of dbo.pLogData with their types, and its rows from the file.</summary>
class PLogDataTable
{
    public enum ColumnType { Int, NVarChar, DateTime, Guid }

    public static readonly Dictionary<string, ColumnType> Columns = new Dictionary<string, ColumnType>(StringComparer.OrdinalIgnoreCase)
    {
        { "Event", ColumnType.Int }, { "Remark", ColumnType.NVarChar }, { "TimeVal", ColumnType.DateTime },
        { "GUID", ColumnType.Guid }, { "ZoneIndex", ColumnType.Int }, { "IDComp", ColumnType.Int },
        { "Par1", ColumnType.Int }, { "Par2", ColumnType.Int }, { "Par3", ColumnType.Int }, { "Par4", ColumnType.Int },
        { "DoorIndex", ColumnType.Int }, { "RazdIndex", ColumnType.Int }, { "HozOrgan", ColumnType.Int },
        { "HozGuest", ColumnType.Int }, { "Mode", ColumnType.Int }, { "ReaderIndex", ColumnType.Int },
    };

    private readonly string _path;

    public PLogDataTable(string path)
    {
        _path = path;
    }

    public List<Dictionary<string, object>> ReadRows()
    {
        var lines = File.ReadAllLines(_path).Where(l => l.Trim().Length > 0).ToArray();
        var names = lines[0].Split('\t');
        var rows = new List<Dictionary<string, object>>();
        foreach (var line in lines.Skip(1))
        {
            var fields = line.Split('\t');
            var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < names.Length; i++)
                row[names[i]] = i < fields.Length && fields[i].Length > 0 ? Parse(Columns[names[i]], fields[i]) : null;
            rows.Add(row);
        }
        return rows;
    }

    private static object Parse(ColumnType type, string text)
    {
        switch (type)
        {
            case ColumnType.Int: return int.Parse(text, CultureInfo.InvariantCulture);
            case ColumnType.DateTime: return DateTime.Parse(text, CultureInfo.InvariantCulture);
            case ColumnType.Guid: return Guid.Parse(text);
            default: return text;
        }
    }
}

/// <summary>One client connection.</summary>
class TdsSession
{
    private const byte PacketPreLogin = 0x12, PacketLogin7 = 0x10, PacketRpc = 0x03, PacketBatch = 0x01, PacketReply = 0x04;
    private static readonly Regex Select = new Regex(@"^\s*SELECT\s+(?<cols>.+?)\s+FROM\s+(?<table>[\w.\[\]]+)\s+WHERE\s+(?<where>\w+)\s*>\s*(?<param>@\w+)\s+ORDER\s+BY\s+(?<order>\w+)\s*;?\s*$",
        RegexOptions.IgnoreCase | RegexOptions.Singleline);

    private readonly TcpClient _client;
    private readonly NetworkStream _stream;
    private readonly PLogDataTable _table;

    public TdsSession(TcpClient client, PLogDataTable table)
    {
        _client = client;
        _stream = client.GetStream();
        _table = table;
    }

    public void Run()
    {
        try
        {
            byte type;
            byte[] message;
            while ((message = ReadMessage(out type)) != null)
            {
                if (type == PacketPreLogin)
                    Send(PreLoginReply());
                else if (type == PacketLogin7)
                    Send(LoginReply());
                else if (type == PacketRpc)
                    Send(Rpc(message));
                else if (type == PacketBatch)
                    Send(Batch(message));
                else
                    Send(Error("unsupported request " + type, true));
            }
        }
        catch (IOException)
        {
        }
        finally
        {
            _client.Close();
        }
    }

    // ---- packets

    private byte[] ReadMessage(out byte type)
    {
        type = 0;
        var message = new MemoryStream();
        while (true)
        {
            var header = ReadExactly(8);
            if (header == null)
                return null;
            type = header[0];
            int length = (header[2] << 8) | header[3];
            var body = ReadExactly(length - 8);
            if (body == null)
                return null;
            message.Write(body, 0, body.Length);
            if ((header[1] & 0x01) != 0)
                return message.ToArray();
        }
    }

    private byte[] ReadExactly(int count)
    {
        var buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            int n = _stream.Read(buffer, read, count - read);
            if (n <= 0)
                return null;
            read += n;
        }
        return buffer;
    }

    private void Send(byte[] payload)
    {
        const int maxBody = 4096 - 8;
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(maxBody, payload.Length - offset);
            bool last = offset + length == payload.Length;
            var packet = new byte[length + 8];
            packet[0] = PacketReply;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((length + 8) >> 8);
            packet[3] = (byte)(length + 8);
            packet[6] = packetId++;
            Buffer.BlockCopy(payload, offset, packet, 8, length);
            _stream.Write(packet, 0, packet.Length);
            offset += length;
        } while (offset < payload.Length);
        _stream.Flush();
    }

    // ---- handshake

    private static byte[] PreLoginReply()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off).
        var data = new List<byte[]> { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        var w = new MemoryStream();
        int offset = data.Count * 5 + 1;
        for (int i = 0; i < data.Count; i++)
        {
            w.WriteByte((byte)i);
            w.WriteByte((byte)(offset >> 8));
            w.WriteByte((byte)offset);
            w.WriteByte((byte)(data[i].Length >> 8));
            w.WriteByte((byte)data[i].Length);
            offset += data[i].Length;
        }
        w.WriteByte(0xFF);
        foreach (var d in data)
            w.Write(d, 0, d.Length);
        return w.ToArray();
    }

    private static byte[] LoginReply()
    {
        var w = new TokenWriter();
        w.EnvChange(1, BVarChar("Orion"), BVarChar("master"));
        w.EnvChange(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
        w.EnvChange(4, BVarChar("4096"), BVarChar("4096"));
        var name = BVarChar("Orion database stand-in");
        w.Byte(0xAD);
        w.UShort(1 + 4 + name.Length + 4);
        w.Byte(1);
        w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        w.Bytes(name);
        w.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        w.Done(0xFD, 0, 0);
        return w.ToArray();
    }

    private static byte[] BVarChar(string s)
    {
        var text = Encoding.Unicode.GetBytes(s);
        var result = new byte[text.Length + 1];
        result[0] = (byte)s.Length;
        Buffer.BlockCopy(text, 0, result, 1, text.Length);
        return result;
    }

    // ---- requests

    private byte[] Batch(byte[] message)
    {
        int p = BitConverter.ToInt32(message, 0);
        string sql = Encoding.Unicode.GetString(message, p, message.Length - p);
        return Query(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), false);
    }

    private byte[] Rpc(byte[] message)
    {
        var r = new Reader(message);
        r.Skip((int)r.UInt32At(0));
        int nameLength = r.UShort();
        if (nameLength != 0xFFFF || r.UShort() != 10)
            return Error("only sp_executesql is served", true);
        r.UShort();
        var values = new List<KeyValuePair<string, object>>();
        while (!r.End)
        {
            string name = r.BVarChar();
            r.Byte();
            values.Add(new KeyValuePair<string, object>(name, r.TypedValue()));
        }
        string sql = (string)values[0].Value;
        var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (var v in values.Skip(2))
            parameters[v.Key] = v.Value;
        return Query(sql, parameters, true);
    }

    private byte[] Query(string sql, Dictionary<string, object> parameters, bool isRpc)
    {
        var m = Select.Match(sql);
        if (!m.Success)
            return Error("only SELECT ... FROM dbo.pLogData WHERE col > @p ORDER BY col is served: " + sql, isRpc);
        string table = m.Groups["table"].Value.Replace("[", "").Replace("]", "");
        if (!string.Equals(table, "dbo.pLogData", StringComparison.OrdinalIgnoreCase))
            return Error("Invalid object name '" + table + "'.", isRpc);
        var columns = m.Groups["cols"].Value.Split(',').Select(c => c.Trim().Trim('[', ']')).ToList();
        var unknown = columns.Concat(new[] { m.Groups["where"].Value, m.Groups["order"].Value })
            .FirstOrDefault(c => !PLogDataTable.Columns.ContainsKey(c));
        if (unknown != null)
            return Error("Invalid column name '" + unknown + "'.", isRpc);
        object bound;
        if (!parameters.TryGetValue(m.Groups["param"].Value, out bound))
            return Error("Must declare the scalar variable \"" + m.Groups["param"].Value + "\".", isRpc);

        string where = m.Groups["where"].Value, order = m.Groups["order"].Value;
        var rows = _table.ReadRows()
            .Where(row => row[where] != null && Comparer<object>.Default.Compare(row[where], bound) > 0)
            .OrderBy(row => row[order])
            .ToList();

        var w = new TokenWriter();
        w.Byte(0x81);
        w.UShort(columns.Count);
        foreach (var c in columns)
        {
            w.UInt(0);
            w.UShort(0x0009); // nullable, updatable unknown
            switch (PLogDataTable.Columns[c])
            {
                case PLogDataTable.ColumnType.Int: w.Byte(0x26); w.Byte(4); break;
                case PLogDataTable.ColumnType.DateTime: w.Byte(0x6F); w.Byte(8); break;
                case PLogDataTable.ColumnType.Guid: w.Byte(0x24); w.Byte(16); break;
                default: w.Byte(0xE7); w.UShort(8000); w.Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
            }
            w.Bytes(BVarChar(c));
        }
        foreach (var row in rows)
        {
            w.Byte(0xD1);
            foreach (var c in columns)
                w.Value(PLogDataTable.Columns[c], row.ContainsKey(c) ? row[c] : null);
        }
        if (isRpc)
        {
            w.Done(0xFF, 0x0010, rows.Count);
            w.Byte(0x79);
            w.UInt(0);
            w.Done(0xFE, 0, 0);
        }
        else
            w.Done(0xFD, 0x0010, rows.Count);
        return w.ToArray();
    }

    private static byte[] Error(string message, bool isRpc)
    {
        var w = new TokenWriter();
        var text = Encoding.Unicode.GetBytes(message);
        var server = BVarChar("orion");
        w.Byte(0xAA);
        w.UShort(4 + 1 + 1 + 2 + text.Length + server.Length + 1 + 4);
        w.UInt(50000);
        w.Byte(1);
        w.Byte(16);
        w.UShort(message.Length);
        w.Bytes(text);
        w.Bytes(server);
        w.Byte(0);
        w.UInt(1);
        w.Done(isRpc ? (byte)0xFE : (byte)0xFD, 0x0002, 0);
        return w.ToArray();
    }
}

class TokenWriter
{
    private readonly MemoryStream _w = new MemoryStream();
    private static readonly DateTime Epoch = new DateTime(1900, 1, 1);

    public void Byte(int b) { _w.WriteByte((byte)b); }
    public void Bytes(byte[] b) { _w.Write(b, 0, b.Length); }
    public void UShort(int v) { Bytes(BitConverter.GetBytes((ushort)v)); }
    public void UInt(uint v) { Bytes(BitConverter.GetBytes(v)); }

    public void EnvChange(int type, byte[] newValue, byte[] oldValue)
    {
        Byte(0xE3);
        UShort(1 + newValue.Length + oldValue.Length);
        Byte(type);
        Bytes(newValue);
        Bytes(oldValue);
    }

    public void Done(byte token, int status, long count)
    {
        Byte(token);
        UShort(status);
        UShort(0xC1);
        Bytes(BitConverter.GetBytes(count));
    }

    public void Value(PLogDataTable.ColumnType type, object value)
    {
        if (value == null)
        {
            if (type == PLogDataTable.ColumnType.NVarChar)
                UShort(0xFFFF);
            else
                Byte(0);
            return;
        }
        switch (type)
        {
            case PLogDataTable.ColumnType.Int:
                Byte(4);
                Bytes(BitConverter.GetBytes((int)value));
                break;
            case PLogDataTable.ColumnType.DateTime:
                var time = (DateTime)value;
                Byte(8);
                Bytes(BitConverter.GetBytes((time.Date - Epoch).Days));
                Bytes(BitConverter.GetBytes((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3)));
                break;
            case PLogDataTable.ColumnType.Guid:
                Byte(16);
                Bytes(((Guid)value).ToByteArray());
                break;
            default:
                var text = Encoding.Unicode.GetBytes((string)value);
                UShort(text.Length);
                Bytes(text);
                break;
        }
    }

    public byte[] ToArray() { return _w.ToArray(); }
}

/// <summary>Reads the parameters of an RPC request.</summary>
class Reader
{
    private static readonly DateTime Epoch = new DateTime(1900, 1, 1);
    private readonly byte[] _b;
    private int _p;

    public Reader(byte[] b) { _b = b; }

    public bool End { get { return _p >= _b.Length; } }
    public uint UInt32At(int at) { return BitConverter.ToUInt32(_b, at); }
    public void Skip(int n) { _p += n; }
    public byte Byte() { return _b[_p++]; }
    public int UShort() { int v = BitConverter.ToUInt16(_b, _p); _p += 2; return v; }
    private byte[] Take(int n) { var r = new byte[n]; Buffer.BlockCopy(_b, _p, r, 0, n); _p += n; return r; }

    public string BVarChar()
    {
        int n = Byte();
        return Encoding.Unicode.GetString(Take(n * 2));
    }

    public object TypedValue()
    {
        byte type = Byte();
        switch (type)
        {
            case 0xE7: // NVARCHAR
            case 0xEF: // NCHAR
            {
                int max = UShort();
                Skip(5);
                if (max == 0xFFFF)
                {
                    Skip(8);
                    var text = new MemoryStream();
                    int chunk;
                    while ((chunk = (int)BitConverter.ToUInt32(_b, _p)) != 0)
                    {
                        _p += 4;
                        var part = Take(chunk);
                        text.Write(part, 0, part.Length);
                    }
                    _p += 4;
                    return Encoding.Unicode.GetString(text.ToArray());
                }
                int n = UShort();
                return n == 0xFFFF ? null : Encoding.Unicode.GetString(Take(n));
            }
            case 0x6F: // DATETIMN
            {
                Byte();
                int n = Byte();
                if (n == 0)
                    return null;
                var d = Take(n);
                if (n == 4)
                    return Epoch.AddDays(BitConverter.ToUInt16(d, 0)).AddMinutes(BitConverter.ToUInt16(d, 2));
                return Epoch.AddDays(BitConverter.ToInt32(d, 0)).AddMilliseconds(BitConverter.ToUInt32(d, 4) / 0.3);
            }
            case 0x26: // INTN
            {
                Byte();
                int n = Byte();
                if (n == 0)
                    return null;
                var d = Take(n);
                return n == 8 ? (object)BitConverter.ToInt64(d, 0) : n == 4 ? BitConverter.ToInt32(d, 0) : n == 2 ? BitConverter.ToInt16(d, 0) : (int)d[0];
            }
            default:
                throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        }
    }
}
