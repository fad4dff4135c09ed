/*
 * Turns an overall update status and a selected server id into localized status text for that
 * server. The checks run in priority order, and the first match wins: server problems, outdated
 * server, a reported error, a version comparison against the uploaded update, and finally the
 * server's update state. While the server is downloading, its progress entry fills in the download
 * text.
 */
namespace Configurator.ServerUpdate
{
	using System;
	using System.Linq;
	using Gardalor.ServerUpdate;
	using GUISDK;
	using Localization.Strings.Configurator;

	internal class ServerUpdateStatusToStringConverter : MultiValueConverter<OverallUpdateStatus, Guid?, string>
	{
		protected override string Convert(OverallUpdateStatus value1, Guid? value2)
		{
			// Either input being null yields empty text instead of an exception.
			if (value1 == null)
			{
				return string.Empty;
			}
			if (value2 == null)
			{
				return string.Empty;
			}

			var overallUpdateStatus = value1;
			var serverId = value2.Value;

			var serverUpdateInfo = overallUpdateStatus.ServersUpdateInfo.FirstOrDefault(info => info.ServerId == serverId);
			// An id missing from ServersUpdateInfo is treated as a caller error and throws.
			if (serverUpdateInfo == null)
			{
				throw new InvalidOperationException("Неверный id сервера.");
			}

			if (serverUpdateInfo.IsServerProblems)
			{
				return ServerUpdate.ServerProblems;
			}
			if (serverUpdateInfo.IsServerOld)
			{
				return ServerUpdate.ServerOld;
			}
			if (serverUpdateInfo.Error != ServerUpdateErrors.NoError)
			{
				return ServerUpdate.StatusError;
			}

			// Versions are compared only when both strings are non-empty, and Version.Parse throws
			// on a malformed string; equal versions, for example 2.1.0 and 2.1.0, report that the
			// update is already installed.
			if (!string.IsNullOrEmpty(serverUpdateInfo.ServerVersion) && !string.IsNullOrEmpty(overallUpdateStatus.UploadedUpdateVersion))
			{
				/*
				 * Проверка версии сервера и версии обновления
				*/
				var serverVersion = Version.Parse(serverUpdateInfo.ServerVersion);
				var updateVersion = Version.Parse(overallUpdateStatus.UploadedUpdateVersion);
				if (serverVersion == updateVersion)
				{
					return ServerUpdate.UpdateAlreadyInstalled;
				}
				if (!VersionLogicHelper.CanUpdateToVersion(serverVersion, updateVersion))
				{
					return ServerUpdate.UpdateCanNotBeInstalled;
				}
			}

			// Any state not listed below falls through to the error text.
			switch (serverUpdateInfo.ServerUpdateState)
			{
				case ServerUpdateStates.NotExist:
					return ServerUpdate.StatusWaiting;
				case ServerUpdateStates.ReadyToDownload:
					return ServerUpdate.StatusReadyToDownload;
				case ServerUpdateStates.Downloading:
					return GetDownloadText(value1, serverId);
				case ServerUpdateStates.ReadyToInstall:
					return ServerUpdate.StatusReadyToInstall;
				case ServerUpdateStates.Installing:
					return ServerUpdate.StatusInstalling;
				case ServerUpdateStates.Revert:
					return ServerUpdate.StatusReverting;
				default:
					return ServerUpdate.StatusError;
			}
		}

		private string GetDownloadText(OverallUpdateStatus overallUpdateStatus, Guid serverId)
		{
			// Finds this server's download progress by key and formats its value into the
			// downloading text.
			var pair = overallUpdateStatus.DownloadUpdateProgress.FirstOrDefault(p => p.Key == serverId);
			return string.Format(ServerUpdate.Downloading, pair.Value);
		}
	}
}
