namespace ZendeBex.CentralServerUpdate
{
    /// <summary>
    /// One job of the central update of servers (ЦАС); Run gives the updater's exit code (ErrorCodes.ExitCode).
    /// </summary>
    internal interface ICasWorker
    {
        int Run();
    }
}
