/*
 * Describes one remote file by time span, path and expected byte length. Values are set only in
 * the constructor, and the default length of -1 turns off ReceiveData's short-download check.
 */
using System;

public class RemoteFileInfo
{
    public DateTime StartTime {get; private set; }
    public DateTime EndTime {get; private set; }
    public string Path {get; private set; }
    public int ExpectedLength {get; private set; }

    public RemoteFileInfo(DateTime startTime, DateTime endTime, string path, int expectedLength = -1)
    {
        Path = path;
        EndTime = endTime;
        StartTime = startTime;
        ExpectedLength = expectedLength;
    }
}
