/*
 * Converts a raw byte into a WatchdogCommandType, throwing ArgumentException when the byte matches
 * no defined member of that enum.
 */
using System;
using GardalorServer.Watchdog;

internal class CommandTypeParser
{
    public WatchdogCommandType ParseCommandType(byte value)
    {
        bool isCorrect = Enum.IsDefined(typeof(WatchdogCommandType), value);
        if (!isCorrect)
            throw new ArgumentException("неопознанный тип команды"); 

        return (WatchdogCommandType)value;
    }
}
