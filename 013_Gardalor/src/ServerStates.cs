namespace Gardalor
{
    /// <summary>The state of a video server, as its state manager reports it.</summary>
    public enum ServerStates
    {
        None,
        StartupExecuting,
        StartupSuccess,
        StartupWarning,
        StartupError,
        Started,
        Blocked,
        Error,
        NoLicense,
        IncorrectLicense,
        /// <summary>The server refuses the login that a client asks its state with.</summary>
        WrongUserName,
        /// <summary>The client has no connection to the server.</summary>
        NotConnected,
        /// <summary>The server runs in service mode.</summary>
        Service,
        /// <summary>The archive's files are damaged.</summary>
        ArchiveFilesCorrupted,
        /// <summary>The server's configuration could not be taken.</summary>
        ConfigError,
        /// <summary>The server's licence check failed.</summary>
        LicenseError,
        Disabled,
        ReadError,
        /// <summary>The server runs without a valid licence (the tray monitor's name for a refused licence).</summary>
        LicenseNotValid,
        /// <summary>The server converts its archive and stays blocked until it is unblocked.</summary>
        ArchiveConverting,
        /// <summary>The server's licence has expired.</summary>
        LicenseExpired,
        /// <summary>A server that the configurator shows without asking it (its connection is faked).</summary>
        Fake,
        MasterPete,
        SlavePete,
    }
}
