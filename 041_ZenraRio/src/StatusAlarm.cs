/*
 * Maps a server status to a tone and plays it through Console.Beep. SetStatus keeps the last known
 * status, so passing Unknown replays the previous tone. While the stored status is still Unknown,
 * which is its default, GetFrequency returns 0 and no beep is made.
 */
using System;

internal class StatusAlarm
{
    private ServerStatus _serverStatus;
    /// <summary>
    /// Passed to Console.Beep as the duration in milliseconds.
    /// </summary>
    private const int BeepFrequency = 100;

    public void SetStatus(ServerStatus newServerStatus)
    {
        if (newServerStatus != ServerStatus.Unknown)
            _serverStatus = newServerStatus;

        int freq = GetFrequency(_serverStatus);
        if (freq <= 0)
            return;

        Console.Beep(freq, BeepFrequency);
    }

    private static int GetFrequency(ServerStatus status)
    {
        int result;

        switch (status)
        {
            case ServerStatus.NotConfigured:
                result = 200;
                break;
            case ServerStatus.Enabled:
                result = 250;
                break;
            case ServerStatus.Error:
                result = 300;
                break;
            case ServerStatus.ShutdownStarted:
                result = 350;
                break;
            default:
                result = 0;
                break;
        }
        return result;
    }

    internal enum ServerStatus
    {
        Unknown = 0,

        NotConfigured,

        Enabled,
        
        Error,

        ShutdownStarted,
    }
}
