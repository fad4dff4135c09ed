/*
 * Edits which analytics modules a user group may use, shown as checkable rows built from the
 * provider's id-to-plugin dictionary. FillModulesList must run first to store the group, and
 * Reinitialize and SaveChanges then work on that stored group. Saving forbids every known module
 * and then allows back each checked row. In editable mode a header row at index 0 checks or
 * unchecks all rows together.
 */
namespace Configurator.TabPermissions.Analytics
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Gardalor.Config;
    using MelneDorSDK;
    using GUISDK.Helpers;
    using Localization.Strings.Configurator;
    using Configurator.TabCameras.TabAnalyze;

    internal class AnalyticsStageVm : BaseViewModel, IStage
    {
        private UserGroup _selectedGroup;
        private readonly IAnalystMapProvider _analystMapProvider;

        public AnalyticsStageVm(bool isReadOnly, IAnalystMapProvider analystMapProvider)
        {
            _analystMapProvider = analystMapProvider;
            IsReadOnly = isReadOnly;
            AnalyticsVm = new ObservableCollection<AnalyticsPermissionItemVm>();
        }

        public ObservableCollection<AnalyticsPermissionItemVm> AnalyticsVm
        {
            get { return NotifyPropertyGet(() => AnalyticsVm); }
            private set { NotifyPropertySet(() => AnalyticsVm, value); }
        }

        public bool IsReadOnly
        {
            get { return NotifyPropertyGet(() => IsReadOnly); }
            private set { NotifyPropertySet(() => IsReadOnly, value); }
        }

        public string Name => PermissionsEditor.AnaliticsStageName;

        public bool IsStageChecked
        {
            get { return NotifyPropertyGet(() => IsStageChecked); }
            set { NotifyPropertySet(() => IsStageChecked, value); }
        }

        public void FillModulesList(UserGroup selectedGroup)
        {
            // A null group keeps the previously stored group and leaves the current rows
            // unchanged.
            if (selectedGroup == null)
                return;

            _selectedGroup = selectedGroup;
            FillList();
        }

        public void SaveChanges()
        {
            _selectedGroup.ForbiddenAnaliticModules.Clear();
            Dictionary<Guid, PluginDefinition> analyticsDict = null;
            var analyticsDictionary = _analystMapProvider.GetIdPluginDefinitionDictionary();
            Invoking.InvokeIfRequired(() => analyticsDict = analyticsDictionary);

            // Because every key is forbidden first, a module that has no row, or whose IsChecked
            // is false or null, ends up forbidden.
            _selectedGroup.ForbiddenAnaliticModules.AddRange(analyticsDict.Keys);

            foreach (var analyticsPermissions in AnalyticsVm)
            {
                // The header row stands for no module of its own, so it is skipped.
                if (analyticsPermissions.IsHeader == false)
                {
                    if (analyticsPermissions.IsChecked == true)
                        _selectedGroup.AllowAnalitic(analyticsPermissions.AnalyticsId);
                }
            }
        }

        public void Reinitialize()
        {
            FillList();
        }

        private void FillList()
        {
            AnalyticsVm.Clear();

            foreach (var dictPair in _analystMapProvider.GetIdPluginDefinitionDictionary())
            {
                // A row starts checked when its module id is absent from the group's forbidden
                // list. For example, with forbidden {B}, modules A and B give A checked and B
                // unchecked.
                var isActive = _selectedGroup.ForbiddenAnaliticModules.Contains(dictPair.Key) == false;
                var module = new AnalyticsPermissionItemVm(IsReadOnly, true, dictPair.Value.PluginName, dictPair.Key);
                AnalyticsVm.Add(module);
                module.IsChecked = isActive;
            }

            // The header is built only after all module rows are added, so it subscribes to each
            // of them.
            if (IsReadOnly == false)
            {
                var headerRow = new HeaderAnalyticsPermissionItemVm(AnalyticsVm);
                AnalyticsVm.Insert(0, headerRow);
            }
        }
    }
}
