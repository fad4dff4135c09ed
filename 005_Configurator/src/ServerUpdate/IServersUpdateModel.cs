/*
 * Declares the contract for spreading an update to servers. One common installer is uploaded, then
 * each server downloads, installs or undoes it, and the upload and download can be cancelled.
 * Status is pushed through UpdateStatusChanged and can also be read on demand. The model is
 * IDisposable, so its owner disposes it.
 */
using System;
using System.Threading.Tasks;
using Gardalor.ClientServer;

namespace Configurator.ServerUpdate
{
    internal interface IServersUpdateModel : IDisposable
    {
        event Action<OverallUpdateStatus> UpdateStatusChanged;

        OverallUpdateStatus GetUpdateStatus();

        Task UploadUpdate(string commonInstallerFilePath);

        Task CancelUpload();

        Task DownloadUpdateToServer(Guid serverId);

        void CancelDownloadToServer(Guid serverId);

        Task InstallUpdate(Guid serverId);

        Task UndoUpdate(Guid serverId);

        string GetServerIpById(Guid serverId);

        Task<ServerInfo> GetServerInfo(Guid serverId);

        bool CheckIfDowngrade(Guid serverId);

        bool IsCurrentServer(Guid serverId);
    }

    internal enum UnpackUpdatingError
    {
        NoError,
        /// <summary>
        /// Alias of NoError with the same value, so either name parses to it.
        /// </summary>
        None = NoError,
        Cancelled,
        IncorrectCommonInstaller,
        IncorrectProductType,
        UnknownError
    }

	internal enum UpdateUploadStates
	{
		NotStarted,
		InProgress,
		Uploaded,
		Canceling
	}

    internal enum UnpackUpdatingState
	{
		Idle,
		Updating,
		Cancelling
	}
}
