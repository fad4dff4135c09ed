using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Localization;
using System.Linq;
using Gardalor.GUI;
using Gardalor.ClientServer;
using Gardalor.Config;

namespace Configurator
{
	class ApplyCommonConfigLogic
	{
		readonly CommonConfig _commonConfig;
		private readonly ConfiguratorServerInfo _configuratorServerInfo;
		private readonly Visual _owner;

		public ApplyCommonConfigLogic(Visual owner, ConfiguratorServerInfo configuratorServerInfo,
			CommonConfig commonConfig)
		{
			_owner = owner;
			_configuratorServerInfo = configuratorServerInfo;
			_commonConfig = commonConfig;
		}

		/// <summary>
		/// Runs the apply inside a wait dialog. An unexpected exception is logged, reported to the
		/// operator, and gives false.
		/// </summary>
		public bool StartApplying()
		{
			var dlgWait = new WaitDialog(_owner, Strings.Configurator.ApplyCommonConfigForm.ApplyingProcess,
				host =>
				{
					try
					{
						return ApplyConfig();
					}
					catch (Exception e)
					{
						ConfiguratorMain.Logger.LogException(e, "StartApplying");
						GUIcommon.ShowInfo(_owner, Strings.Configurator.ApplyCommonConfigForm.UnknownError);
						return false;
					}
				});
			dlgWait.Run();
			return (bool)dlgWait.Result;
		}

		private bool ApplyConfig()
		{
			StorageCredentials storageCredentials = _configuratorServerInfo.credentials;

			var advancedConfigProvider = new Configurator.ConfigStorage.AdvancedConfigProvider(
				storageCredentials.GetStorageServerAddress(), storageCredentials.GetConfigStoragePort(), 60000);

			// A config without plans gets one root plan with Guid.Empty as its Id.
			if (_commonConfig.Plans == null)
			{
				_commonConfig.Plans = new List<Plan>();
				PlansConfigProcessor.AddPlan("   " + Strings.Configurator.PlansEditor.RootPlan + "    ", _commonConfig);
				_commonConfig.Plans[0].Id = Guid.Empty;
			}

			// Plan images are uploaded before the config is saved, so the saved config points at
			// image ids that the server already has.
			try
			{
				UpdateConfiguratorsPlans(advancedConfigProvider);
			}
			catch (ConfigProviderException e)
			{
				GUIcommon.ShowInfo(_owner, e.Message);
				return false;
			}

			// A save failure of the synchronization kind gets its own message. Other provider
			// errors show their own text. Both return false.
			try
			{
				advancedConfigProvider.SaveConfig(_commonConfig);
				TryUpdateConfigRevIdFromStorage(_commonConfig, storageCredentials);
			}
			catch (ConfigProviderSaveConfigurationException)
			{
				GUIcommon.ShowInfo(_owner,
					Strings.ConfigStorage.Errors.ConfigurationSyncronizationError);
				return false;
			}
			catch (ConfigProviderException e)
			{
				GUIcommon.ShowInfo(_owner, e.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Takes the new revision only when the stored PrevRevId equals the local RevId, i.e. the
		/// stored config is the direct successor of the one just saved. Errors are logged only,
		/// because the save has already succeeded.
		/// </summary>
		private static void TryUpdateConfigRevIdFromStorage(Gardalor.Config.CommonConfig updatedCommonConfig,
			StorageCredentials storageCredentials)
		{
			try
			{
				var advancedConfigProvider = new Configurator.ConfigStorage.AdvancedConfigProvider(
					storageCredentials.GetStorageServerAddress(), storageCredentials.GetConfigStoragePort(), 60000);

				Gardalor.Config.CommonConfig configFromStorage = advancedConfigProvider.GetFullConfig();

				if (updatedCommonConfig.RevId == configFromStorage.PrevRevId)
				{
					updatedCommonConfig.RevId = configFromStorage.RevId;
					updatedCommonConfig.PrevRevId = configFromStorage.PrevRevId;
					updatedCommonConfig.TimeStamp = configFromStorage.TimeStamp;
				}
			}
			catch (Exception e)
			{
				ConfiguratorMain.Logger.LogException(e, "TryUpdateConfigRevId");
			}
		}

		/// <summary>
		/// ImagesToSave maps a temporary image id to its real id, and ImageArrays holds the bytes
		/// under the temporary id. Every plan's image id is translated to the real id before the
		/// server is asked which ones it lacks.
		/// </summary>
		private void UpdateConfiguratorsPlans(Configurator.ConfigStorage.AdvancedConfigProvider configProvider)
		{
			#region гнусный код для сохранения планов на сервере
			List<Guid> ids = new List<Guid>();

			for (int i = 0; i < _commonConfig.Plans.Count; i++)
			{
				// если в таблице сохраненных новых картинок есть картинка с таким Id, то
				// добавляем в список проверки на сервере настоящий Id
				if (PlansConfigProcessor.ImagesToSave.ContainsKey(_commonConfig.Plans[i].ImageId))
				{
					ids.Add(PlansConfigProcessor.ImagesToSave[_commonConfig.Plans[i].ImageId]);
				}
				else
				{
					ids.Add(_commonConfig.Plans[i].ImageId);
				}
			}

			// проверяем на сервере наличие планов
			ids = configProvider.GetNonExistedPlans(ids) as List<Guid>;
			// When the server's answer is null or not a List<Guid>, an exception is thrown and
			// nothing is uploaded.
			if (ids == null)
			{
				throw new Exception("Error occurred diring asking server for necessary images");
			}

			// сохраняем только недостающие планы на сервере

			foreach (KeyValuePair<Guid, Guid> pair in PlansConfigProcessor.ImagesToSave)
			{
				// если картинку просят сохранить
				if (ids.Contains(pair.Value))
				{
					// сохраняем
					configProvider.SavePlan(PlansConfigProcessor.ImageArrays[pair.Key], pair.Value);

					// меняем id ссылки на картинку в плане т.к. это был битый id и он приводил к
					// постоянной попытке со стороны клиентов скачать картинку
					int ind = PlansCommonProcessor.GetPlansIndexByImageId(pair.Key, _commonConfig.Plans);

					// The plan now points at the real id. That id is taken out of the missing list
					// so the local-file pass below does not upload it again.
					if (ind >= 0)
					{
						_commonConfig.Plans[ind].ImageId = pair.Value;

						ids.Remove(pair.Value); // убираем из дальнейшего сохранения, раз уж сохранили
					}

					// сохраняем картинку локально
					ImagesSaveHelper.SaveDataToFile(
						Path.Combine(Directories.PlansImagesPathConfigurator, _commonConfig.Id.ToString(), pair.Value.ToString()),
						PlansConfigProcessor.ImageArrays[pair.Key]);
				}
			}

			// сохраняем остальные картинки, которые у нас есть
			for (int i = 0; i < ids.Count; i++)
			{
				// The ids still missing are uploaded from local copies. Ids that have no local
				// file are skipped.
				byte[] b = ImagesSaveHelper.GetDataFromLocalImageFile(
					Path.Combine(Directories.PlansImagesPathConfigurator, _commonConfig.Id.ToString(), ids[i].ToString()));
				if (b != null)
				{
					configProvider.SavePlan(b, ids[i]); // не проверяем наличие, так как проверяли ранее
				}
			}

			#endregion
		}
	}
}
