/*
 * Chooses a help hint from the overall update status: load a packet when none is uploaded,
 * download it while every server is still ready-to-download or absent, wait while no server is
 * ready to install, and otherwise install.
 */
namespace Configurator.ServerUpdate
{
	using System.Linq;
	using Gardalor.ServerUpdate;
	using GUISDK;
	using Localization.Strings.Configurator;

	internal class UpdateStatusToHelpTextConverter : ValueConverter<OverallUpdateStatus, string>
	{
		protected override string Convert(OverallUpdateStatus value)
		{
			if (string.IsNullOrWhiteSpace(value.UploadedUpdateVersion))
			{
				return ServerUpdate.LoadPacketHelp;
			}
			// All returns true on an empty server list, so having no servers gives the download
			// hint.
			if (value.ServersUpdateInfo.All(info => info.ServerUpdateState == ServerUpdateStates.ReadyToDownload || info.ServerUpdateState == ServerUpdateStates.NotExist))
			{
				return ServerUpdate.DontDownloadPacketToServersHelp;
			}
			if (value.ServersUpdateInfo.All(info => info.ServerUpdateState != ServerUpdateStates.ReadyToInstall))
			{
				return ServerUpdate.WaitHelp;
			}
			return ServerUpdate.InstallHelp;
		}
	}
}
