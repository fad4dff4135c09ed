/*
 * Groups a size, a broadcast device type, a reserved int, a class GUID and one leading name
 * character.
 */
using InputControllers.Dahua.RawInput;
using InputControllers.Dahua.WindowsMessage;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal struct DeviceBroadcastHeader
{
    public int Size;
    public BroadcastDeviceType DeviceType;
    public int Reserved;
    public Guid ClassId;
    public char NameStart;
}
