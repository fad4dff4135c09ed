namespace Configurator.ServerUpdate
{
    /// <summary>The questions and messages of the server update screen (ServersUpdateControl answers them).</summary>
    internal interface IServerUpdateUserResponse
    {
        bool RevertConfirmation(string serverName, string serverIp, string revertVersion);

        bool InstallUpdateIfLowVersionConfirmation(string serverName, string serverVersion, string updateVersion);

        void LoadUpdatePacketErrorOccured(UnpackUpdatingError updatingErrorType);

        bool UpdateCurrentServerConfirmation(string serverName);

        bool RevertCurrentServerConfirmation(string serverName);

        bool ReverStorageServerConfirmation();

        void DownloadUpdatePacketToServerErrorOccured(string serverName);

        /// <summary>The path of the package the user chose, or null.</summary>
        string ChooseUpdatePacket();

        bool ClosingConfirmation();
    }
}
