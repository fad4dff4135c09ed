/*
 * Parses a raw watchdog reply in its constructor: the first byte picks the command type, the last
 * two bytes are checked as a CRC over the bytes before them, and byte 2 carries the value. A reply
 * whose type is Error, or whose CRC check fails, ends with Type set to Error and no other fields
 * filled. For GetInfo the value becomes a WatchdogInfo, and for GetResetStatus ResetStatus is true
 * when the value is zero.
 */
using System;
using System.Linq;
using GardalorServer.Watchdog;

internal class WatchdogResponse
{
    private const int FirstCommandSizeOffset = 2;
    private const int SecondCrcSizeOffset = 2;
    private const int _valueSizeOffset = 0;

    private WatchdogCommandType _type;
    private Gardalor.ClientServer.Watchdog.WatchdogInfo _watchdogInfo;
    private bool _resetStatus;

    public WatchdogCommandType Type
    {
        get { return _type; }
        set { _type = value; }
    }

    public Gardalor.ClientServer.Watchdog.WatchdogInfo Info
    {
        get { return _watchdogInfo; }
        set { _watchdogInfo = value; }
    }

    public bool ResetStatus
    {
        get { return _resetStatus; }
        set { _resetStatus = value; }
    }

    /// <remarks>!!! Исключительный случай, т.к. провозиожу в конструкторе логику, и не везвращаю результат через метод,
    /// Чтобы не пердавать этот объект в другие методы</remarks>
    public WatchdogResponse(byte[] bytes)
    {
        var differ = new CommandTypeParser();
        // First throws InvalidOperationException on an empty array, before the type is parsed.
        var typeByte = bytes.First();
        Type = differ.ParseCommandType(typeByte);

        if (Type == WatchdogCommandType.Error)
            return;

        // Example: for five bytes t, 0x01, v, c1, c2 the data part is t, 0x01, v and the CRC part
        // is c1, c2.
        int bufferSizeValue = bytes.Length - SecondCrcSizeOffset;
        var crc = GetCrcBytesFromBuffer(bytes, bufferSizeValue);
        var expectedCrc = GetFirstCommandBytesFromBuffer(bytes, FirstCommandSizeOffset);

        // IsCrcCorrect returns true when Crc16.VerifyCrc rejects the pair, so this branch marks
        // the reply as Error.
        if (IsCrcCorrect(crc, expectedCrc))
        {
            Type = WatchdogCommandType.Error;
            return;
        }

        // Index 2 is the byte after the type and length bytes, the same place
        // WatchdogCommandBuilder puts its payload.
        byte value = bytes[2];

        if (Type == WatchdogCommandType.GetInfo)
        {
            Type = WatchdogCommandType.GetInfo;
            Info = new Gardalor.ClientServer.Watchdog.WatchdogInfo(value);
        }
        else if (Type == WatchdogCommandType.GetResetStatus)
        {
            ResetStatus = value == 0;
        }
    }

    public static WatchdogResponse CreateErrorResponse()
    {
        // Builds a response from the single byte 0xFF, which has no CRC or value bytes.
        return new WatchdogResponse(new byte[] { 0xFF});
    }

    private byte[] GetFirstCommandBytesFromBuffer(byte[] bytes, int firstCommandSizeOffset)
    {
        byte[] result = new byte[firstCommandSizeOffset];
        for (int i = 0; i < result.Length; i++)
        {
            var index = bytes.Length - firstCommandSizeOffset + i;
            result[i] = bytes[index];            
        }
        return result;            
    }

    private byte[] GetCrcBytesFromBuffer(byte[] bytes, int bufferSizeValue)
    {
        byte[] result = new byte[bufferSizeValue];
        System.Array.Copy(bytes, result, bufferSizeValue);

        return result;
    }

    private bool IsCrcCorrect(byte[] firstCrc, byte[] secondCrc)
    {
        return !Crc16.VerifyCrc(firstCrc, secondCrc);              
    }
}
