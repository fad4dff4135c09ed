/*
 * Applies an edited common configuration to a config storage, reached with the server's
 * credentials, on a background task while a wait dialog shows progress. StartApplyingAsync runs
 * ApplyConfig. ApplyConfig makes sure a root plan exists, uploads the plan images the storage
 * lacks, saves the configuration and then copies the storage's revision fields back. Pending
 * images and their replacement ids come from PlansConfigProcessor's static ImagesToSave and
 * ImageArrays maps. Uploaded plans get their ImageId rewritten in the same config object. Handled
 * storage errors are shown to the user and give false; success raises ConfigUpdated.
 */
using System.IO;
using System.Threading.Tasks;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Configurator.Common;
using Gardalor;
using Configurator.TabPlans;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabApplying
{
    internal class ApplyCommonConfigLogic
    {
        private readonly CommonConfig _commonConfig;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly ConfiguratorServerInfo _configuratorServerInfo;
        private readonly IWaitDialog _waitDialog;

        /// <summary>
        /// Raised only after the save and the revision refresh succeed, and it passes the same
        /// CommonConfig instance that was changed in place.
        /// </summary>
        public event System.Action<CommonConfig> ConfigUpdated;

        public ApplyCommonConfigLogic(ConfiguratorServerInfo configuratorServerInfo, CommonConfig commonConfig,
            IUserInteractiveService userInteractiveService, IWaitDialog waitDialog)
        {
            _configuratorServerInfo = configuratorServerInfo;
            _waitDialog = waitDialog;
            _commonConfig = commonConfig;
            _userInteractiveService = userInteractiveService;
        }

        /// <summary>
        /// The work runs on a thread-pool thread. The result is false when a handled storage error
        /// was shown to the user. Other exceptions go to ThrowWrappedException with a context
        /// message.
        /// </summary>
        public async Task<bool> StartApplyingAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    return ApplyConfig();
                }
                catch (System.Exception e)
                {
                    e.ThrowWrappedException("error while applying config");
                    return false;
                }
            });
        }

        private bool ApplyConfig()
        {
            var waitDialog = _waitDialog;
            // The dialog is closed on every exit path below, either in the first catch or in the
            // finally block.
            waitDialog.ShowAndRun(3, MultiServersOperationsStrings.PlanSaving, true, "");

            var credentials = _configuratorServerInfo.Credentials;
            var configProvider = new AdvancedConfigProvider(credentials.GetPipeFullName(), credentials.GetAuthenticationToken());

            // A config without plans gets one root plan whose Id is the empty Guid, so the image
            // loop in UpdateConfiguratorsPlans has an entry to process.
            if (_commonConfig.Plans == null)
            {
                _commonConfig.Plans = new System.Collections.Generic.List<Plan>();
                PlansConfigProcessor.AddPlan(Strings.Configurator.PlansEditor.RootPlan, _commonConfig);
                _commonConfig.Plans[0].Id = System.Guid.Empty;
            }

            // Images are uploaded before SaveConfig because UpdateConfiguratorsPlans rewrites plan
            // ImageIds, and the saved config must carry the rewritten ids.
            try
            {
                UpdateConfiguratorsPlans(configProvider);
            }
            catch (ConfigProviderException e)
            {
                waitDialog.Close();
                _userInteractiveService.ShowInfo(e.Message);
                return false;
            }

            try
            {
                waitDialog.StartLongOperation(MultiServersOperationsStrings.SaveConfig);
                _commonConfig.CheckChannelBindingsInConfig();
                configProvider.SaveConfig(_commonConfig);

                waitDialog.StartLongOperation(MultiServersOperationsStrings.GetSystemIntegrityInfo);
                TryUpdateConfigRevIdFromStorage(_commonConfig, credentials);
            }
            catch (ConfigProviderSaveConfigurationException)
            {
                // A save failure shows a fixed synchronization message instead of the exception
                // text.
                _userInteractiveService.ShowInfo(Strings.ConfigStorage.Errors.ConfigurationSyncronizationError);
                return false;
            }
            catch (ConfigProviderException e)
            {
                _userInteractiveService.ShowInfo(e.Message);
                return false;
            }
            catch (Gardalor.GardalorException e)
            {
                _userInteractiveService.ShowInfo(e.Message);
                return false;
            }
            finally
            {
                // Runs after success too, so the dialog is already closed when ConfigUpdated
                // fires; exceptions not caught above still propagate after closing.
                waitDialog.Close();
            }
            ConfigUpdated?.Invoke(_commonConfig);

            return true;
        }

        /// <summary>
        /// The storage's revision is adopted only when this config's RevId equals the stored
        /// PrevRevId. For example, local RevId A and stored RevId B with PrevRevId A leave the
        /// config at RevId B, PrevRevId A. Otherwise the revision fields are left unchanged.
        /// Despite the name, failures are rethrown wrapped.
        /// </summary>
        private static void TryUpdateConfigRevIdFromStorage(CommonConfig updatedCommonConfig, StorageCredentials storageCredentials)
        {
            try
            {
                var configProvider = new AdvancedConfigProvider(storageCredentials.GetPipeFullName(), storageCredentials.GetAuthenticationToken());
                var commonConfigInfo = configProvider.GetStorageConfigInfo();
                if (updatedCommonConfig.RevId == commonConfigInfo.PrevRevId)
                {
                    updatedCommonConfig.RevId = commonConfigInfo.RevId;
                    updatedCommonConfig.PrevRevId = commonConfigInfo.PrevRevId;
                    updatedCommonConfig.TimeStamp = commonConfigInfo.TimeStamp;
                }
            }
            catch (System.Exception e)
            {
                e.ThrowWrappedException("TryUpdateConfigRevId");
            }
        }

        /// <summary>
        /// Lists the image id each plan will reference after saving: the pending new id when the
        /// plan's ImageId is a key in ImagesToSave, otherwise the current id. For example, ImageId
        /// X with ImagesToSave[X] = Y contributes Y. The storage then narrows the list to the ids
        /// it does not have.
        /// </summary>
        private void UpdateConfiguratorsPlans(AdvancedConfigProvider configProvider)
        {
            var imagesInConfigBeforeSaving = new System.Collections.Generic.List<System.Guid>();
            
            // добавляем id-шники из конфига так как в случае не обновлённого плана, 
            // перешлётся id-шник из конфига, а не обновлённый id-шник
            // берём только те изображения, которые ссылаются на существующие планы
            for (int i = 0; i < _commonConfig.Plans.Count; i++)
            {
                if (PlansConfigProcessor.ImagesToSave.ContainsKey(_commonConfig.Plans[i].ImageId))
                {
                    imagesInConfigBeforeSaving.Add(PlansConfigProcessor.ImagesToSave[_commonConfig.Plans[i].ImageId]);
                    continue;
                }
                imagesInConfigBeforeSaving.Add(_commonConfig.Plans[i].ImageId);
            }

            imagesInConfigBeforeSaving = configProvider.GetNonExistedPlans(imagesInConfigBeforeSaving);

            // A null reply stops the save before any plan image is uploaded.
            if (imagesInConfigBeforeSaving == null)
            {
                "Error occurred diring asking server for necessary images".ThrowInvalidOperationException();
                return;
            }

            foreach (var pair in PlansConfigProcessor.ImagesToSave)
            {
                // если нужно сохранить - то сохраняем
                if (imagesInConfigBeforeSaving.Contains(pair.Value))
                {
                    // The image bytes are looked up by the old id (the key) but stored under the
                    // new id (the value).
                    configProvider.SavePlan(PlansConfigProcessor.ImageArrays[pair.Key], pair.Value);

                    // обновление id папок с изображениями плана для конфигурации на локальном диске
                    var index = PlansCommonProcessor.GetPlansIndexByImageId(pair.Key, _commonConfig.Plans);
                    if (index >= 0)
                    {
                        _commonConfig.Plans[index].ImageId = pair.Value;
                        // Removing the id leaves in the list only ids that still need an upload
                        // from the local disk copy.
                        imagesInConfigBeforeSaving.Remove(pair.Value);    // удаляем ранний id-шник, потом нужно будет проверить id-шники, которые уже были в базе данных
                    }
                    
                    // The file path is plans folder / config id / image id, the same layout the
                    // final loop reads from.
                    Files.TrySaveImageAsFile(Path.Combine(
                            AppPaths.PlansImagesPathConfigurator, _commonConfig.Id.ToString(),
                            pair.Value.ToString()), PlansConfigProcessor.ImageArrays[pair.Key]);
                }
            }

            // The remaining ids are images the storage lacks and that have no pending bytes. Each
            // is uploaded from its local file, and a file that fails to load (null) is skipped
            // without error.
            for (int i = 0; i < imagesInConfigBeforeSaving.Count; i++)
            {
                var planImageArray = Files.TryLoadImageAsArray(Path.Combine(AppPaths.PlansImagesPathConfigurator,
                    _commonConfig.Id.ToString(), imagesInConfigBeforeSaving[i].ToString()));

                if (planImageArray != null)
                {
                    configProvider.SavePlan(planImageArray, imagesInConfigBeforeSaving[i]);
                }
            }
        }
    }
}
