namespace DordeTec
{
    /// <summary>What the standalone host's window and tray show of the server it hosts (StandaloneInfo, or empty before the first poll).</summary>
    public interface IStandaloneInfo
    {
        string ServerStateString { get; }

        bool IsStatusCorrect { get; }

        string BallonServerState { get; }

        int ServerPort { get; }

        bool IsServerActive { get; }

        bool IsCanConfigureServer { get; }

        bool IsInvalidServer { get; }

        bool IsLicenceCorrect { get; }

        string GetStandaloneInfoString();
    }
}
