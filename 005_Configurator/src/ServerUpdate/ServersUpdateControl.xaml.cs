/*
 * Code-behind of the server update view that implements IServerUpdateUserResponse. Each method
 * shows a modal message box, confirm dialog or file dialog owned by this control, and turns the
 * answer into a value for the view model. The message-box confirmations return true only when the
 * user picks Yes. Error reports show an OK box and return nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Gardalor.GUI;
using Gardalor.ServerUpdate;
using GUISDK.Controls;
using Microsoft.Win32;
using Visibility = System.Windows.Visibility;

namespace Configurator.ServerUpdate
{
	internal partial class ServersUpdateControl : IServerUpdateUserResponse
	{
		public ServersUpdateControl()
		{
			InitializeComponent();
		}


		/// <summary>
		/// The message text is filled with the server name, the IP and the version the server would
		/// revert to, in that order.
		/// </summary>
		public bool RevertConfirmation(string serverName, string serverIp, string revertVersion)
		{
			var result = McMessageBox.Show
							(
								this,
								string.Format(Localization.Strings.Configurator.ServerUpdate.RevertWarningText, serverName, serverIp, revertVersion),
								Localization.Strings.Configurator.ServerUpdate.RevertWarningTitle,
								McMessageBoxButton.YesCancel,
								MessageBoxType.Warning
							);

			return result == MessageBoxResult.Yes;
		}

		/// <summary>
		/// The text receives the server name, the current server version and the downloaded package
		/// version.
		/// </summary>
		public bool InstallUpdateIfLowVersionConfirmation(string serverName, string serverVersion, string updateVersion)
		{
			var result = McMessageBox.Show
											(
												this,
												string.Format(Localization.Strings.Configurator.ServerUpdate.DowngradeInfoText, serverName, serverVersion, updateVersion),
												Localization.Strings.Configurator.ServerUpdate.DowngradeInfoTitle,
												McMessageBoxButton.YesCancel,
												MessageBoxType.Warning
											);

			return result == MessageBoxResult.Yes;
		}

		public void LoadUpdatePacketErrorOccured(UnpackUpdatingError updatingErrorType)
		{
			// None means there is no error to show, so no box appears.
			if (updatingErrorType == UnpackUpdatingError.None)
			{
				return;
			}

			string message;
			switch (updatingErrorType)
			{
				case UnpackUpdatingError.IncorrectCommonInstaller:
					message = Localization.Strings.Configurator.ServerUpdate.LoadPacketIncorrectInstaller;
					break;
				case UnpackUpdatingError.IncorrectProductType:
					message = Localization.Strings.Configurator.ServerUpdate.LoadPacketIncorrectType;
					break;
				case UnpackUpdatingError.UnknownError:
					message = Localization.Strings.Configurator.ServerUpdate.LoadPacketError;
					break;
				// Any enum value not mapped above throws instead of showing an empty message.
				default:
					throw new ArgumentOutOfRangeException();
			}

			McMessageBox.Show
								(
									this,
									message,
									Localization.Strings.Configurator.ServerUpdate.LoadPacketErrorTitle,
									McMessageBoxButton.OK,
									MessageBoxType.Error
								);
		}

		/// <summary>
		/// Asked before installing on the server the model reports as current. It uses the
		/// downgrade dialog's title.
		/// </summary>
		public bool UpdateCurrentServerConfirmation(string serverName)
		{
			var result = McMessageBox.Show
				(
					this,
					string.Format(Localization.Strings.Configurator.ServerUpdate.UpdateCurrentServerInfo, serverName),
					Localization.Strings.Configurator.ServerUpdate.DowngradeInfoTitle,
					McMessageBoxButton.YesCancel,
					MessageBoxType.Warning
				);

			return result == MessageBoxResult.Yes;
		}

		/// <summary>
		/// Asked before reverting the server the model reports as current.
		/// </summary>
		public bool RevertCurrentServerConfirmation(string serverName)
		{
			var result = McMessageBox.Show
				(
					this,
					string.Format(Localization.Strings.Configurator.ServerUpdate.RevertCurrentServerInfo, serverName),
					Localization.Strings.Configurator.ServerUpdate.RevertWarningTitle,
					McMessageBoxButton.YesCancel,
					MessageBoxType.Warning
				);

			return result == MessageBoxResult.Yes;
		}

		/// <summary>
		/// Uses the shared confirm dialog instead of McMessageBox and returns its result as given.
		/// </summary>
		public bool ReverStorageServerConfirmation()
		{
			return GUIcommon.ConfirmDlg(this, Localization.Strings.Configurator.ServerUpdate.RevertStorageServerConfirmation);
		}
		
		/// <summary>
		/// Shown after a failed transfer to a server, with that server's name in the text.
		/// </summary>
		public void DownloadUpdatePacketToServerErrorOccured(string serverName)
		{
			var message = string.Format(Localization.Strings.Configurator.ServerUpdate.DownloadPacketError, serverName);
			McMessageBox.Show
								(
									this,
									message,
									Localization.Strings.Configurator.ServerUpdate.LoadPacketErrorTitle,
									McMessageBoxButton.OK,
									MessageBoxType.Error
								);
		}

		/// <summary>
		/// Limits the choice to .exe files. A dialog closed without choosing gives string.Empty,
		/// which UploadUpdatePacket treats as no choice.
		/// </summary>
		public string ChooseUpdatePacket()
		{
			var openFileDialog = new OpenFileDialog()
			                     	{
			                     		DefaultExt = "*.exe",
			                     		Filter = "*.exe|*.exe"
			                     	};
			var result = openFileDialog.ShowDialog();
			return result == false ? string.Empty : openFileDialog.FileName;
		}

		/// <summary>
		/// Called from OnClosing only while an upload is running. Yes lets the window close.
		/// </summary>
		public bool ClosingConfirmation()
		{
			var result = McMessageBox.Show
								(
									this,
									Localization.Strings.Configurator.ServerUpdate.CloseWindowText,
									Localization.Strings.Configurator.ServerUpdate.CloseWindowTitle,
									McMessageBoxButton.YesCancel,
									MessageBoxType.Warning
								);

			return result == MessageBoxResult.Yes;
		}
	}
}
