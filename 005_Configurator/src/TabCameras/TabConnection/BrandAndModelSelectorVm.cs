/*
 * View model for the cascading brand, device type and model selection of a camera channel.
 * Choosing a brand refills the types, choosing a type refills the models, and choosing a model
 * writes the device id, multi-channel flag and channel number into the shared
 * ChannelConnectionSettings and prepares BasicCameraSettingsVm. Every selection change also
 * updates BrandAndModelValidator, whose result is relayed through ValidationResultChanged, while
 * changes that affect a connection test raise TestableSettingsChanged. During construction _isInit
 * is true, so the brand and type setters do not cascade and the selection is rebuilt from the
 * saved settings instead of from defaults.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor.Config;
using Configurator.Common;
using GUISDK.GuiEngine;
using System.Windows;
using System.Collections.Concurrent;
using GUISDK.Helpers;
using Gardalor.IpDevices.Registration;

namespace Configurator.TabCameras.TabConnection
{
    internal class BrandAndModelSelectorVm : BaseViewModel
    {
        /// <summary>
        /// Raised when ChannelNum or IsMultiChannelServer actually changes value, and when
        /// OnAdditionalSettingsChanged is called after the settings editor is confirmed.
        /// </summary>
        public event Action TestableSettingsChanged;
        public event Action ValidationResultChanged;
        public BasicCameraSettingsVm BasicCameraSettingsVm { get; }
        public ObservableCollection<ComboboxDeviceItem> CameraModelsList
        {
            get => NotifyPropertyGet(() => CameraModelsList);
            set => NotifyPropertySet(() => CameraModelsList, value);
        }
        /// <summary>
        /// Has no equality guard, so every assignment runs OnModelChanged, including re-assigning
        /// the same index. The value -1 means no model is selected.
        /// </summary>
        public int SelectedModelIndex
        {
            get => NotifyPropertyGet(() => SelectedModelIndex);
            set
            {
                NotifyPropertySet(() => SelectedModelIndex, value);
                OnModelChanged();
            }
        }
        public ObservableCollection<ComboboxDeviceItem> BrandNamesList
        {
            get => NotifyPropertyGet(() => BrandNamesList);
            set => NotifyPropertySet(() => BrandNamesList, value);
        }
        /// <summary>
        /// Re-assigning the same item does nothing. Outside construction, a new brand refills the
        /// types and models. The validator always receives the brand name, or an empty string for
        /// null.
        /// </summary>
        public ComboboxDeviceItem SelectedBrand
        {
            get => NotifyPropertyGet(() => SelectedBrand);
            set
            {
                if (SelectedBrand == value) return;

                NotifyPropertySet(() => SelectedBrand, value);

                if (!_isInit) OnBrandNameChanged();
                Validator.UpdateBrandValidationObject(value == null ? string.Empty : value.Name);
            }
        }
        public ObservableCollection<ComboboxDeviceItem> DeviceTypesList
        {
            get => NotifyPropertyGet(() => DeviceTypesList);
            set => NotifyPropertySet(() => DeviceTypesList, value);
        }
        /// <summary>
        /// Same pattern as SelectedBrand. Outside construction, a new type refills the model list,
        /// and the validator always receives the new item.
        /// </summary>
        public ComboboxDeviceItem SelectedType
        {
            get => NotifyPropertyGet(() => SelectedType);
            set
            {
                if (SelectedType == value) return;

                NotifyPropertySet(() => SelectedType, value);

                if (!_isInit) OnTypeChanged();
                Validator.UpdateTypeValidationObject(SelectedType);
            }
        }
        /// <summary>
        /// The value is mirrored into ChannelConnectionSettings so the stored settings and the
        /// bound value stay equal.
        /// </summary>
        public int ChannelNum
        {
            get => NotifyPropertyGet(() => ChannelNum);
            set
            {
                if (ChannelNum == value) return;

                NotifyPropertySet(() => ChannelNum, value);
                ChannelConnectionSettings.ChannelNum = value;
                TestableSettingsChanged?.Invoke();
            }
        }
        public bool ChangeCameraSettingsIsEnabled
        {
            get => NotifyPropertyGet(() => ChangeCameraSettingsIsEnabled);
            set => NotifyPropertySet(() => ChangeCameraSettingsIsEnabled, value);
        }
        public bool IsMultiChannelServer
        {
            get => NotifyPropertyGet(() => IsMultiChannelServer);
            set
            {
                if (IsMultiChannelServer == value) return;

                NotifyPropertySet(() => IsMultiChannelServer, value);
                ChannelConnectionSettings.IsMultiChannelServer = value;
                TestableSettingsChanged?.Invoke();
            }
        }
        /// <summary>
        /// Indexes CameraModelsList with SelectedModelIndex, so it needs a selected model. With
        /// index -1 there is no row to read.
        /// </summary>
        public Guid DevTypeId => CameraModelsList[SelectedModelIndex].TypeId;
        public IDeviceInfoProvider DeviceInfoProvider;
        public BrandAndModelValidator Validator
        {
            get => NotifyPropertyGet(() => Validator);
            set => NotifyPropertySet(() => Validator, value);
        }
        public ChannelConnectionSettings ChannelConnectionSettings { get; set; }
        public IWindowPresenter WindowPresenter { get; }
        /// <summary>
        /// These return an empty string for no selection, which the Fill methods and change
        /// handlers use to stop early.
        /// </summary>
        private string SelectedBrandName => SelectedBrand == null ? string.Empty : SelectedBrand.Name;
        private string SelectedTypeName => SelectedType == null ? string.Empty : SelectedType.Name;

        /// <summary>
        /// Readonly, so it can only be set inside the constructor. It is true only while
        /// FillBrandsTypesModels runs there.
        /// </summary>
        private readonly bool _isInit;
        private readonly IAllDevicesInfo _allDevicesInfo;
        /// <summary>
        /// The Validator is created first because the SelectedBrand and SelectedType setters call
        /// it. Its event is wired before any selection is made. The three lists must exist before
        /// FillBrandsTypesModels fills them.
        /// </summary>
        public BrandAndModelSelectorVm(IDeviceInfoProvider deviceInfoProvider,
                                       ChannelConnectionSettings channelConnectionSettings,
                                       IAllDevicesInfo allDevicesInfo,
                                       IWindowPresenter windowPresenter,
                                       BasicCameraSettingsVm basicChameraSettingsVm)
        {
            Validator = new BrandAndModelValidator();
            _isInit = true;
            ChannelConnectionSettings = channelConnectionSettings;
            BasicCameraSettingsVm = basicChameraSettingsVm;
            DeviceInfoProvider = deviceInfoProvider;
            _allDevicesInfo = allDevicesInfo;
            WindowPresenter = windowPresenter;
            Validator.ValidationResultChanged += RaiseValidationResultChanged;

            CameraModelsList = new ObservableCollection<ComboboxDeviceItem>();
            BrandNamesList = new ObservableCollection<ComboboxDeviceItem>();
            DeviceTypesList = new ObservableCollection<ComboboxDeviceItem>();
            IsMultiChannelServer = ChannelConnectionSettings.IsMultiChannelServer;
            ChannelNum = ChannelConnectionSettings.ChannelNum;

            FillBrandsTypesModels();
            // From here on, setting a brand or type runs the change handlers.
            _isInit = false;

            Validator.UpdateBrandValidationObject(SelectedBrandName);
            Validator.UpdateTypeValidationObject(SelectedType);
            // With no models loaded, the model part of validation is set to the empty state
            // explicitly.
            if (CameraModelsList.Count == 0) Validator.UpdateModelValidationObject(null);
        }

        private void RaiseValidationResultChanged()
        {
            ValidationResultChanged?.Invoke();
        }

        public void OnAdditionalSettingsChanged()
        {
            TestableSettingsChanged?.Invoke();
        }

        /// <summary>
        /// Rebuilds the whole selection from the saved DevTypeId. The brand is the one whose name
        /// matches the saved type's brand, or none. Then types for that brand are loaded and the
        /// item kind is derived from the connection settings. An Unknown kind leaves no model
        /// selected. Otherwise the matching type row is selected, models are loaded, and the saved
        /// model's row index is selected. An item that is not found gives -1, which is the same as
        /// no selection.
        /// </summary>
        private void FillBrandsTypesModels()
        {
            FillBrandsList();
            SelectedBrand = null;
            var gardalorDeviceType = DeviceItemType.Unknown;
            if (ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId != Guid.Empty)
            {
                var currentBrandName = DeviceInfoProvider.GetDeviceBrandName(ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId);
                var brandComboboxItem = BrandNamesList.FirstOrDefault(a => a.Name == currentBrandName);
                if (brandComboboxItem != null) SelectedBrand = brandComboboxItem;
            }

            FillTypesList();
            gardalorDeviceType = DeviceItemsBuilder.GetDeviceItemFromModelsBySecChannel(ChannelConnectionSettings,
                                                                                      BasicCameraSettingsVm);

            if (gardalorDeviceType == DeviceItemType.Unknown)
            {
                SelectedModelIndex = -1;
                return;
            }

            SelectedType = DeviceItemsBuilder.GetSelectedDeviceItemTypeByItemType(DeviceTypesList,
                                                                                  gardalorDeviceType);

            FillModelsList();

            var deviceItem = DeviceItemsBuilder.GetDeviceItemFromModelsByItemType(CameraModelsList.ToList(),
                                                                                  gardalorDeviceType,
                                                                                  ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId);
            SelectedModelIndex = CameraModelsList.IndexOf(deviceItem);
        }

        /// <summary>
        /// Clears the list and refills it with every brand, in the order GetAllSortedBrands returns
        /// them.
        /// </summary>
        private void FillBrandsList()
        {
            BrandNamesList.Clear();
            var brands = DeviceItemsBuilder.GetAllSortedBrands(_allDevicesInfo);
            foreach (var brand in brands) BrandNamesList.Add(brand);
        }

        /// <summary>
        /// Clearing comes first, so an empty brand name leaves an empty type list. Each key/value
        /// pair returned for the brand becomes one type item.
        /// </summary>
        private void FillTypesList()
        {
            DeviceTypesList.Clear();
            if (string.IsNullOrEmpty(SelectedBrandName)) return;

            var gardalorDeviceTypes = DeviceItemsBuilder.GetDevicesTypesWithNameForSelectedBrand(SelectedBrandName,
                                                                                               DeviceInfoProvider,
                                                                                               _allDevicesInfo);
            foreach (var gardalorDeviceType in gardalorDeviceTypes)
            {
                var deviceItem = ComboboxDeviceItem.CreateTypeItem(gardalorDeviceType.Key,
                                                                   gardalorDeviceType.Value);
                DeviceTypesList.Add(deviceItem);
            }
        }

        /// <summary>
        /// Both a brand and a type must be selected, or the list stays empty.
        /// </summary>
        private void FillModelsList()
        {
            CameraModelsList.Clear();
            if (string.IsNullOrEmpty(SelectedBrandName)) return;
            if (string.IsNullOrEmpty(SelectedTypeName)) return;

            var type = SelectedType.ItemType;
            var devicesSelectedByBrandAndType = DeviceItemsBuilder.GetSelectedSortedModels(SelectedBrandName,
                                                                                           type,
                                                                                           DeviceInfoProvider,
                                                                                           _allDevicesInfo);
            foreach (var deviceItem in devicesSelectedByBrandAndType)
            {
                CameraModelsList.Add(deviceItem);
            }
        }

        /// <summary>
        /// Applies the selected model to the connection settings. Index -1 clears the device id,
        /// turns off the multi-channel flag and the settings button, marks the model as not
        /// selected, and stops there. For a real row, only a VideoServer item counts as
        /// multi-channel, and ONVIF settings are reset only when they exist.
        /// </summary>
        private void OnModelChanged()
        {
            if (SelectedModelIndex < 0)
            {
                IsMultiChannelServer = false;
                ChangeCameraSettingsIsEnabled = false;
                ChannelConnectionSettings.DevTypeId = Guid.Empty;
                Validator.UpdateModelValidationObject(null);
                BasicCameraSettingsVm.ModelNotSelected = true;
                return;
            }

            var comboItemModel = CameraModelsList[SelectedModelIndex];
            var modelId = comboItemModel.TypeId;
            IsMultiChannelServer = comboItemModel.ItemType == DeviceItemType.VideoServer;
            ChannelConnectionSettings.DevTypeId = modelId;
            Validator.UpdateModelValidationObject(comboItemModel.Name);

            if (ChannelConnectionSettings.OnvifSettings != null)
            {
                BrandAndModelActions.ResetOnvifSettings(modelId, ChannelConnectionSettings);
            }

            // For example, a server that numbers channels from one and a ChannelNum of 0 gives 1,
            // while 3 is kept. The cameras-only check runs second, so it forces 0 even after that.
            if (DeviceInfoProvider.IsServerStartChannelFromOne(modelId) && ChannelNum < 1) ChannelNum = 1;
            if (DeviceInfoProvider.OnlyCamerasAreSupported(modelId)) ChannelNum = 0;

            var deviceParamsMap = BrandAndModelActions.TryBuildDeviceParametersMap(modelId,
                                                                                   DeviceInfoProvider);
            // The settings button is enabled only if the device type has at least one configurable
            // parameter.
            ChangeCameraSettingsIsEnabled = deviceParamsMap.Count > 0;

            // During construction, the basic settings are loaded from what is saved. After that, a
            // model choice creates fresh parameters for its item type and id.
            if (_isInit)
            {
                BasicCameraSettingsVm.InitParamsFromSettings();
            }
            else
            {
                BasicCameraSettingsVm.CreateNewParamsForSelectedDevice(comboItemModel.ItemType, modelId);
            }
        }

        /// <summary>
        /// An empty brand only clears the model validation and leaves the lists alone. With exactly
        /// one type, that type is selected, and its setter runs OnTypeChanged, which may already
        /// select a model. With several types, SelectedType is not changed here. The models are
        /// then loaded again and the index is reset to -1, so OnModelChanged can run several times
        /// in one brand change. A single model is selected automatically.
        /// </summary>
        private void OnBrandNameChanged()
        {
            if (string.IsNullOrEmpty(SelectedBrandName))
            {
                Validator.UpdateModelValidationObject(null);
                return;
            }

            FillTypesList();
            if (DeviceTypesList != null && DeviceTypesList.Count == 1)
            {
                var typesComboItem = DeviceTypesList[0];
                SelectedType = typesComboItem;
            }

            FillModelsList();
            SelectedModelIndex = -1;
            if (CameraModelsList != null && CameraModelsList.Count == 1)
            {
                var modelComboItem = CameraModelsList[0];
                SelectedModelIndex = CameraModelsList.IndexOf(modelComboItem);
                BasicCameraSettingsVm.ModelNotSelected = false;
            }

            Validator.UpdateBrandValidationObject(SelectedBrandName);
        }

        /// <summary>
        /// An empty type clears the model list and the model validation but leaves
        /// SelectedModelIndex as it was. Otherwise the models are reloaded, the selection is reset
        /// to -1, and a single model is selected automatically.
        /// </summary>
        private void OnTypeChanged()
        {
            if (string.IsNullOrEmpty(SelectedTypeName))
            {
                Validator.UpdateModelValidationObject(null);
                CameraModelsList.Clear();
                return;
            }

            FillModelsList();
            SelectedModelIndex = -1;
            if (CameraModelsList.Count == 1)
            {
                var modelComboItem = CameraModelsList[0];
                SelectedModelIndex = CameraModelsList.IndexOf(modelComboItem);
            }

            Validator.UpdateTypeValidationObject(SelectedType);
        }
    }
}
