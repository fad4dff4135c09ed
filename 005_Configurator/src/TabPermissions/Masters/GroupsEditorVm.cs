/*
 * Runs a multi-stage editor for one user group, which is edited in place inside the shared
 * configuration. The constructor snapshots the group, registers a new group in the configuration
 * at once, and fills its rights either with defaults or from another group. It then builds the
 * stage view models into two lists: ordinary stages, and configuring stages that are shown only
 * for junior-admin groups. Switching stages saves the stage being left. OK saves every stage and
 * raises GroupAdded or GroupEdited, then Finished. Cancel restores the snapshot's rights for an
 * existing group.
 */
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.Common;
using Configurator.TabCameras.TabAnalyze;
using Configurator.TabPermissions.Analytics;
using Configurator.TabPermissions.Cameras;
using Configurator.TabPermissions.GridTypes;
using Configurator.TabPermissions.Plans;
using Configurator.TabPermissions.SecMaps;
using Configurator.TabPermissions.Servers;
using Configurator.TabPermissions.SystemTree;
using GUISDK.GuiEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Configurator.TabPermissions.Masters
{
    [View(typeof(GroupsEditorView), UltraViewType = typeof(UltraGroupEditorView))]
    internal class GroupsEditorVm : ViewModelWithOkCancelOptions
    {
        /// <summary>
        /// Created lazily through PageViewModels, so the Initialize methods can add to it without
        /// setup.
        /// </summary>
        private List<IStage> _pageViewModels;

        /// <summary>
        /// Список стадий для настройки прав, связанных с конфигурированием
        /// Показ этих стадий зависит от статуса пользовательской группы
        /// Для оператора мы их не показываем (права меняются из стадии GroseralStage)
        /// </summary>
        private List<IStage> _configurePageViewModels;

        /// <summary>
        /// Deep copy taken before any rights are filled, so Cancel can roll an existing group back.
        /// </summary>
        private readonly UserGroup _originalUserGroup;

        private readonly CommonConfig _config;

        /// <summary>
        /// The live group; stages and rights-filling calls modify it directly.
        /// </summary>
        private readonly UserGroup _group;

        /// <summary>
        /// True when the group was not yet in the configuration at construction time.
        /// </summary>
        private bool _isAddingMode;

        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;

        /// <summary>
        /// Only IStage parameters enable the command; the parameter is cast to IStage when it runs.
        /// </summary>
        public ICommand ChangePageCommand { get; private set; }

        /// <summary>
        /// Kept apart from the lists because it joins PageViewModels only when junior admin is
        /// disabled. That is why CanProcessOk and SaveGroupAndCloseEditor address it directly.
        /// </summary>
        public GroupPropertiesVm GeneralSettingStage
        {
            get { return NotifyPropertyGet(() => GeneralSettingStage); }
            private set { NotifyPropertySet(() => GeneralSettingStage, value); }
        }

        public List<IStage> PageViewModels => _pageViewModels ?? (_pageViewModels = new List<IStage>());

        public List<IStage> ConfigureStages => _configurePageViewModels ?? (_configurePageViewModels = new List<IStage>());

        public IStage CurrentPageViewModel
        {
            get { return NotifyPropertyGet(() => CurrentPageViewModel); }
            set { NotifyPropertySet(() => CurrentPageViewModel, value); }
        }

        public string CurrentGroupName
        {
            get { return NotifyPropertyGet(() => CurrentGroupName); }
            private set { NotifyPropertySet(() => CurrentGroupName, value); }
        }

        /// <summary>
        /// Follows the group's IsJuniorAdmin and is refreshed whenever the category changes.
        /// </summary>
        public bool IsConfigureStagesVisible
        {
            get { return NotifyPropertyGet(() => IsConfigureStagesVisible); }
            private set { NotifyPropertySet(() => IsConfigureStagesVisible, value); }
        }

        public Guid Id => _group.Id;

        /// <param name="selectedStage">Выбранная вкладка, не задавать значения равным null</param>
        public GroupsEditorVm(CommonConfig config,
                              DisabledFeaturesInfo disabledFeaturesInfo,
                              UserGroup userGroup,
                              bool saveRights,
                              Guid byGroup,
                              string selectedStage,
                              IAnalystMapProvider analystMapProvider,
                              string title)
            : base(title)
        {
            // The copy must come before FillGroupPermissions, so it holds the rights as they were
            // on entry.
            _originalUserGroup = ObjectCopier.DeepCopy(userGroup);
            // Captured once from the incoming group; later renames in the general stage do not
            // update it here.
            CurrentGroupName = userGroup.Name;
            _config = config;
            _group = userGroup;

            ChangePageCommand = new RelayCommand(p => ChangeViewModel((IStage)p), p => p is IStage);
            _disabledFeaturesInfo = disabledFeaturesInfo;

            // Runs before any stage is built, so every stage reads the group's rights after
            // defaults or copying have been applied.
            FillGroupPermissions(saveRights, byGroup);

            IsConfigureStagesVisible = _group.IsJuniorAdmin;

            // Stages must exist before SetCurrentStage searches them by type name.
            InitializeAllEditorStages(config, disabledFeaturesInfo, analystMapProvider);
            SetCurrentStage(selectedStage);
        }

        /// <summary>
        /// Only an existing group gets its rights restored from the snapshot. In adding mode
        /// nothing is undone here, and the group registered at construction stays in the
        /// configuration.
        /// </summary>
        private void CancelAdding()
        {
            if (!_isAddingMode)
            {
                _group.CopyRigthsFromGroup(_originalUserGroup);
            }
        }

        /// <summary>
        /// Some stages are created and filled even when they are not added to a list. Stages left
        /// out of both lists are never reached by SaveGroupAndCloseEditor.
        /// </summary>
        private void InitializeAllEditorStages(CommonConfig config, DisabledFeaturesInfo disabledFeaturesInfo, IAnalystMapProvider analystMapProvider)
        {
            InitializeGeneralStage(disabledFeaturesInfo);
            InitizlizeSystemStage(disabledFeaturesInfo);
            InitializeSurveillanceCamerasStage(config, disabledFeaturesInfo);
            InitializeGridsStage();
            InitializeSecMapsStage(config);
            if (!disabledFeaturesInfo.DisableAnalytics())
            {
                InitializeAnalyticsStage(analystMapProvider);
            }

            if (!disabledFeaturesInfo.DisablePlans())
            {
                InitializePlansStage(config);
            }

            if (!disabledFeaturesInfo.DisableJuniorAdmin())
            {
                InitializeServersStage();
                InitializeConfiguringCamerasStage(config);
            }
        }

        /// <summary>
        /// Устанавливает выбранную пользователем стадию, вызывается один раз при запуске окна Редактора пользователей.
        /// </summary>
        private void SetCurrentStage(string selectedStage)
        {
            // An empty string selects the general stage. Any other value is matched against each
            // listed stage's full type name, such as that of ServersStageVm. If nothing matches,
            // no stage is selected.
            if (selectedStage == string.Empty)
            {
                ChangeViewModel(GeneralSettingStage);
            } else
            {
                foreach (IStage stage in _pageViewModels.Concat(ConfigureStages))
                {
                    if (stage.GetType().FullName == selectedStage)
                    {
                        ChangeViewModel(stage);
                    }
                }
            }
        }

        private void InitializeGeneralStage(DisabledFeaturesInfo disabledFeaturesInfo)
        {
            // The handler is attached after the constructor, so only later category changes update
            // IsConfigureStagesVisible.
            GeneralSettingStage = new GroupPropertiesVm(_group, _config, disabledFeaturesInfo);
            GeneralSettingStage.CategoryChanged += OnCategoryChanged;

            // With junior admin enabled, the general stage stays out of this list and is saved
            // separately.
            if (_disabledFeaturesInfo.DisableJuniorAdmin())
            {
                PageViewModels.Add(GeneralSettingStage);
            }
        }

        private void InitizlizeSystemStage(DisabledFeaturesInfo disabledFeaturesInfo)
        {
            var systemPermissionsTreeVm = new EditableSystemPermissionsTreeVm(_group, disabledFeaturesInfo);
            PageViewModels.Add(systemPermissionsTreeVm);
            systemPermissionsTreeVm.Reinitialize();
        }

        private void InitializeSurveillanceCamerasStage(CommonConfig config, DisabledFeaturesInfo disabledFeaturesInfo)
        {
            var surveillanceCamerasTreeVm = new EditableSurveillanceCamerasTreeVm(_group, _config, disabledFeaturesInfo);
            // The stage is listed only when there are surveillance channels, but it is
            // reinitialized either way.
            if (config.ChannelsConfig.SecChannelsCount > 0)
            {
                PageViewModels.Add(surveillanceCamerasTreeVm);
            }

            surveillanceCamerasTreeVm.Reinitialize();
        }

        private void InitializeGridsStage()
        {
            var gridTypesStageVm = new GridTypesStageVm(false);
            PageViewModels.Add(gridTypesStageVm);
            gridTypesStageVm.FillGridsList(_group);
        }

        private void InitializeSecMapsStage(CommonConfig config)
        {
            SecMapsStageVm secMapsStageVm = new SecMapsStageVm(false, _config);
            // Listed only when at least one map exists; its list is filled from the group
            // regardless.
            if (config.SecMapsCount > 0)
            {
                PageViewModels.Add(secMapsStageVm);
            }

            secMapsStageVm.FillSecMapsList(_group);
        }

        private void InitializeAnalyticsStage(IAnalystMapProvider analystMapProvider)
        {
            AnalyticsStageVm analyticsStageVm = new AnalyticsStageVm(false, analystMapProvider);
            PageViewModels.Add(analyticsStageVm);
            analyticsStageVm.FillModulesList(_group);
        }

        private void InitializePlansStage(CommonConfig config)
        {
            var plansPermissionTreeVm = new EditablePlansPermissionTreeVm(config, Id);
            // Listed only when plans exist; reinitialized regardless.
            if (config.PlansExist())
            {
                PageViewModels.Add(plansPermissionTreeVm);
            }

            plansPermissionTreeVm.Reinitialize();
        }

        private void InitializeServersStage()
        {
            var serversStageVm = new ServersStageVm(false, _config);
            // Configuring stages go into ConfigureStages, which is shown only for junior-admin
            // groups but is still saved on OK.
            ConfigureStages.Add(serversStageVm);
            serversStageVm.FillServersList(_group);
        }

        private void InitializeConfiguringCamerasStage(CommonConfig config)
        {
            var editableConfiguringCamerasTreeVm = new EditableConfiguringCamerasTreeVm(_config, _group, _disabledFeaturesInfo);
            // This stage is not reinitialized here; ChangeViewModel does that when it is selected.
            if (config.ChannelsConfig.SecChannelsCount > 0)
            {
                ConfigureStages.Add(editableConfiguringCamerasTreeVm);
            }
        }

        private void OnCategoryChanged(object sender, UserGroup group)
        {
            // By now the general stage's SaveChanges has already rewritten the group's flags, so
            // IsJuniorAdmin reflects the new category.
            IsConfigureStagesVisible = group.IsJuniorAdmin;
        }

        /// <summary>
        /// Заполняет права пользовательской группы, назначая права по умолчанию
        /// или из другой группы
        /// </summary>
        private void FillGroupPermissions(bool saveRights, Guid byGroup)
        {
            // если хотим создать нового
            if (_config.GetGroupById(_group.Id) == null)
            {
                // The group is added to the configuration immediately, so later lookups by its Id
                // find it, including the grid-type copy in FillRightsFromGroup.
                _isAddingMode = true;
                _config.AddUserGroup(_group);

                // если не копируем права
                if (!saveRights)
                {
                    _group.GrantDefaultPermissions();

                    if (!_disabledFeaturesInfo.DisableJuniorAdmin())
                    {
                        // With junior admin enabled, a new group starts without full configuration
                        // access.
                        _group.FullConfigAccess = false;
                    }

                }
                else
                {
                    FillRightsFromGroup(byGroup);
                }
            }
        }

        /// <summary>
        /// Устанавливает для текущей группы права, как у другой группы
        /// </summary>
        /// <param name="byUser">Идентификатор группы, права которой копируются</param>
        private void FillRightsFromGroup(Guid byUser)
        {
            // The source group whose rights are copied onto the current group.
            var group = _config.GetGroupById(byUser);
            
            // For each channel, three rights are mirrored: real-time, archive and configure. Any
            // result other than true leads to the forbid branch, so each channel ends up
            // explicitly set one way or the other.
            foreach(var secChannel in _config.ChannelsConfig.SecChannels)
            {
                if (_config.IsGrantedRtForGroup(group, secChannel.Id) == true)
                {
                    _config.AllowRTchannel(secChannel.Id, _group);
                }
                else
                {
                    _config.ForbidRTchannel(secChannel.Id, _group);
                }

                if (_config.IsGrantedArchiveForGroup(group, secChannel.Id) == true)
                {
                    _config.AllowArchiveChannel(secChannel.Id, _group);
                }
                else
                {
                    _config.ForbidArchiveChannel(secChannel.Id, _group);
                }
                if(_config.IsGrantedConfigureForGroup(group, secChannel.Id) == true)
                {
                    _config.AllowChannelToConfigure(secChannel.Id, _group);
                }
                else
                {
                    _config.ForbidChannelToConfigure(secChannel.Id, _group);
                }
            }

            // Map access is mirrored the same way: allowed if the source group has the map,
            // forbidden otherwise.
            foreach(var scema in _config.SecMaps)
            {
                if (_config.UserGroupHasSecMap(group.Id, scema))
                {
                    _config.AllowSecMap(_group.Id, scema);
                }
                else
                {
                    _config.ForbidSecMap(_group.Id, scema);
                }
            }

            // Grid types are appended to the group as registered in the configuration; existing
            // entries are not cleared first.
            foreach(var gridType in group.GridTypesAllowed)
            {
                _config.GetGroupById(_group.Id).GridTypesAllowed.Add(gridType);
            }
        }

        /// <summary>
        /// Меняет выбранную стадию
        /// </summary>
        private void ChangeViewModel(IStage viewModel)
        {
            // The stage being left saves its edits first, so the next stage's Reinitialize sees
            // them in the group.
            if (CurrentPageViewModel != null)
            {
                CurrentPageViewModel.SaveChanges();
                CurrentPageViewModel.IsStageChecked = false;
            }
            // Reinitialize runs before the stage becomes current, so it shows the group's latest
            // state.
            viewModel.Reinitialize();
            CurrentPageViewModel = viewModel;
            CurrentPageViewModel.IsStageChecked = true;
        }

        private void SaveGroupAndCloseEditor()
        {
            // When junior admin is enabled the general stage is in neither list, so it must be
            // saved here explicitly.
            if (!_disabledFeaturesInfo.DisableJuniorAdmin())
            {
                GeneralSettingStage.SaveChanges();
            }

            // Every listed stage is saved, including hidden configuring stages and the current
            // one.
            foreach (IStage stage in PageViewModels.Concat(ConfigureStages))
            {
                stage.SaveChanges();
            }

            if (_isAddingMode)
            {
                GroupAdded?.Invoke(_group.Id);
            }
            else
            {
                GroupEdited?.Invoke(_group.Id);
            }

            Finished?.Invoke();
        }

        /// <summary>
        /// OK stays disabled until the general stage reports a valid group name.
        /// </summary>
        protected override bool CanProcessOk(object o)
        {
            return GeneralSettingStage.ErrorState == ErrorState.None;
        }

        /// <summary>
        /// Saving cannot be refused here; the editor always reports success.
        /// </summary>
        protected override Task<bool> TryProcessOkAsync()
        {
            SaveGroupAndCloseEditor();
            return Task.FromResult(true);
        }

        protected override bool TryProcessCancel()
        {
            CancelAdding();
            Finished?.Invoke();
            return true;
        }

        /// <summary>
        /// Происходит при добавлении пользовательской группы
        /// </summary>
        public event Action<Guid> GroupAdded;

        /// <summary>
        /// Происходит при редактировании пользовательской группы
        /// </summary>
        public event Action<Guid> GroupEdited;

        /// <summary>
        /// Закончена работа редактора групп пользователей
        /// </summary>
        public event Action Finished;
    }
}
