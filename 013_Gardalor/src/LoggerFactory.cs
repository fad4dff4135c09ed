using Gardalor;

/// <summary>Named loggers of the Logger facade, by the name the older code asks them with.</summary>
public static class LoggerFactory
{
    public static IMcLogger CreateLogger(string name)
    {
        return Logger.CreateLogger(name);
    }

    public static IMcLogger GetLogger(string name)
    {
        return Logger.CreateLogger(name);
    }
}
