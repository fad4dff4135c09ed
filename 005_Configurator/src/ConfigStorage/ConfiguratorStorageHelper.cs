/*
 * Runs config provider calls inside a compact "connecting to server" WaitDialog and turns their
 * failures into either a fallback status or a message to the user.
 */
using System;
using System.Windows;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using Gardalor;
using Localization;
using Strings = Localization.Strings;
using Configurator.Common;
using static Gardalor.GUI.WaitDialog;

namespace Configurator.ConfigStorage
{
	static class ConfiguratorStorageHelper
	{
		public static StorageStatus GetStorageStatus(Window parent, AdvancedConfigProvider configProvider)
		{
			// A ConfigProviderException is logged and becomes StorageStatus.NonActive, so the
			// caller gets a status instead of an exception.
			var waitDialog = new WaitDialog(parent, Strings.Configurator.ConfiguratorMain.ConnectingToServer, (host) =>
			{
				try
				{
					return configProvider.GetStorageStatus();
				}
				catch (ConfigProviderException ex)
				{
					Log.Error(ex, "Ошибка при получении статуса хранилица");
					return StorageStatus.NonActive;
				}
			}, false, WaitDialogStyle.Compact);
			waitDialog.Run();
			// The as cast yields null if the dialog's Result is not a StorageStatus.
			return waitDialog.Result as StorageStatus;
		}

		public static void WaitDialogWithTryCatch(WaitDialogAction action, Action actionIfSucess, FrameworkElement window)
		{
			try
			{
				var waitDialog = new WaitDialog(window, Strings.Configurator.ConfiguratorMain.ConnectingToServer, action, false, WaitDialogStyle.Compact);
				waitDialog.Run();
				// This runs only when Run returns without throwing. A MeaninglessException is
				// swallowed with no message, and any other exception's message is shown over the
				// given window.
				actionIfSucess();
			}
			catch (ConfigProviderException ex)
			{
				GUIcommon.ShowInfo(window, ex.Message);
			}
			catch (MeaninglessException)
			{
			}
			catch (Exception ex)
			{
				GUIcommon.ShowInfo(window, ex.Message);
			}
		}
	}
}
