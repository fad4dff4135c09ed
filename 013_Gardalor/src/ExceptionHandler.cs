using System;

/// <summary>The program's log of the exceptions that it handles where they happen.</summary>
public static class ExceptionHandler
{
    public static void LogException(Exception exception, string message)
    {
        Logger.LogException(exception, message);
    }
}
