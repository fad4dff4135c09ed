/*
 * Builds byte frames for watchdog commands: a command byte, a byte that equals the payload length
 * in these commands, any payload, then the CRC bytes that Crc16 computes over everything before
 * them.
 */
using System.Linq;

internal class WatchdogCommandBuilder
{
    public byte[] BuildSetValueCommand(byte period)
    {
        // A byte cannot be negative, so this only turns 0 into 1.
        if(period <= 0)
            period = 1;
        
        byte[] setPeriod = new byte[] { 0x01, 0x01, period };
        return GetCrcValueIntoCommand(setPeriod);
    }

    public byte[] BuildRequestTwo()
    {
        byte[] setPeriod = new byte[] { 0x02, 0x00 };
        return GetCrcValueIntoCommand(setPeriod); 
    }

    public byte[] Set_StopIfCrcError()
    {
        byte[] command = new byte[] { 0x03, 0x00 };
        return GetCrcValueIntoCommand(command);
    }

    public byte[] BuildRequestFour()
    {
        byte[] command = new byte[] { 0x04, 0x00 };
        return GetCrcValueIntoCommand(command);
    }

    public byte[] BuildRequestFive()
    {
        byte[] command = new byte[] { 0x05, 0x00 };
        return GetCrcValueIntoCommand(command);
    }

    private byte[] GetCrcValueIntoCommand(byte[] setPeriod)
    {
        byte[] crc = Crc16.ComputeCrc16Bytes(setPeriod);
        // Example: the frame for request two becomes 0x02, 0x00 followed by the CRC bytes of those
        // two bytes.
        byte[] result = System.Linq.Enumerable.Concat(setPeriod, crc).ToArray();
        return result;
    }
}
