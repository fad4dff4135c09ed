/*
 * Event arguments carrying the watchdog command type an event refers to.
 */
using System;
using GardalorServer.Watchdog;

internal class WatchdogCommandEventArgs : EventArgs
{
    public readonly WatchdogCommandType Command;

    public WatchdogCommandEventArgs(WatchdogCommandType command)
    {
        Command = command;
    }
}
