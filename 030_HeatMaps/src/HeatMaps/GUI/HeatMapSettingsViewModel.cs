using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Input;
using Gardalor.Analysis;
using Gardalor.Analysis.TrackerNS;
using Gardalor.GUI;
using Configurator.TabPlans;
using GUISDK.Controls;
using HeatMaps.Logic;
using LtvGorizontSDK;
using Localization;
using Strings = Localization.Strings;

namespace HeatMaps.GUI
{
    /// <summary>
    /// ViewModel для настроек карт тепла.
    /// </summary>
    public class HeatMapSettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Сохранять ли данные карт тепла в CSV.
        /// </summary>
        private bool _isSaveHMData;

        /// <summary>
        /// Период сохранения данных карт тепла в файл
        /// </summary>
        private PeopleCountingReportPeriodDuration _saveHMDataUnloadPeriod;

        /// <summary>
        /// Период затухания сохранённых данных карт тепла
        /// </summary>
        private HeatMapDecayTime _decayTime;

        /// <summary>
        /// Путь к папке для сохранения данных карт тепла
        /// </summary>
        private string _pathToSavedHMData;

        /// <summary>
        /// Настройки канала карт тепла.
        /// </summary>
        private readonly HeatMapChannelSpecificSettings _settings;

        /// <summary>
        /// Основные настройки канала карт тепла.
        /// </summary>
        private readonly HeatMapGeneralSettings _generalSettings;


        /// <summary>
        /// Идентификатор карт тепла.
        /// </summary>
        private readonly System.Guid _heatMapsId;


        /// <summary>
        /// Built once in the constructor and reused as the content of every window opened by
        /// OpenPlans, so the plan editor keeps its state between openings.
        /// </summary>
        private HeatMapSettingsPlanView _heatMapPlanEditorKostyl;

        /// <summary>
        /// Создание ViewModel для настроек карт тепла.
        /// </summary>
        /// <param name="heatMapModuleId">Идентификатор карт тепла.</param>
        /// <param name="settings">Настройки канала карт тепла.</param>
        /// <param name="generalSettings">Основные настройки канала карт тепла.</param>
        /// <param name="settingsHost">Хост настроек.</param>
        public HeatMapSettingsViewModel(System.Guid heatMapModuleId, HeatMapChannelSpecificSettings settings,
            HeatMapGeneralSettings generalSettings, ISettingsHost settingsHost)
        {
            // A null settings object is replaced with defaults, so every later read and
            // SaveSettings always has an object to work on.
            if (settings == null)
            {
                settings = new HeatMapChannelSpecificSettings();
            }

            if (generalSettings == null)
            {
                generalSettings = new HeatMapGeneralSettings();
            }

            // The plan editor is created here, so the settings host must already be usable when
            // this view model is constructed.
            _heatMapPlanEditorKostyl = new HeatMapSettingsPlanView(settingsHost);
            _heatMapsId = heatMapModuleId;
            // The editable values are copies; the settings objects change only when SaveSettings
            // runs.
            _isSaveHMData = settings.IsSaveHMData;
            _saveHMDataUnloadPeriod = generalSettings.SaveHMDataUnloadPeriod;
            _pathToSavedHMData = generalSettings.PathToSavedHMData;
            _decayTime = settings.DecayTime;
            _settings = settings;
            _generalSettings = generalSettings;
        }

        /// <summary>
        /// Сохранять ли данные карт тепла в CSV.
        /// </summary>
        public bool IsSaveHMData
        {
            get
            {
                return _isSaveHMData;
            }

            set
            {
                if (_isSaveHMData != value)
                {
                    _isSaveHMData = value;
                    OnPropertyChanged("IsSaveHMData");
                }
            }
        }

        /// <summary>
        /// Период сохранения данных карт тепла в файл.
        /// </summary>
        public PeopleCountingReportPeriodDuration SaveHMDataUnloadPeriod
        {
            get
            {
                return _saveHMDataUnloadPeriod;
            }

            set
            {
                if (_saveHMDataUnloadPeriod != value)
                {
                    _saveHMDataUnloadPeriod = value;
                    OnPropertyChanged("SaveHMDataUnloadPeriod");
                }
            }
        }

        /// <summary>
        /// Путь к папке для сохранения данных карт тепла.
        /// </summary>
        public string PathToSavedHMData
        {
            get
            {
                return _pathToSavedHMData;
            }

            set
            {
                if (_pathToSavedHMData != value)
                {
                    _pathToSavedHMData = value;
                    OnPropertyChanged("PathToSavedHMData");
                }
            }
        }

        /// <summary>
        /// Период затухания сохранённых данных карт тепла.
        /// </summary>
        public HeatMapDecayTime DecayTime
        {
            get
            {
                return _decayTime;
            }

            // Unlike the other setters, this one raises PropertyChanged even when the value is
            // unchanged.
            set
            {
                _decayTime = value;
                OnPropertyChanged("DecayTime");
            }
        }

        /// <summary>
        /// DelegateCommand для выбора каталога для сохранения данных карт тепла.
        /// </summary>
        public ICommand ChooseDirToSaveHMData
        {
            get
            {
                // The command is created on first access and cached, so bindings always get the
                // same instance.
                return this._chooseDirToSaveHMData ?? (this._chooseDirToSaveHMData = new RelayCommand(OpenDirDialog));
            }
        }

        private void OpenDirDialog(object fd)
        {
            // If the dialog is cancelled, the path is left unchanged.
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PathToSavedHMData = folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// DelegateCommand для сохранения настроек.
        /// </summary>
        public ICommand SaveSettings
        {
            get
            {
                return _saveSettings ?? (_saveSettings = new RelayCommand(SaveSettingsMethod));
            }
        }

        /// <summary>
        /// Copies the edited values back into the shared settings objects; until this runs, edits
        /// live only in the view model. Nothing here persists them further.
        /// </summary>
        private void SaveSettingsMethod(object obj)
        {
            _settings.IsSaveHMData = IsSaveHMData;
            _settings.DecayTime = DecayTime;
            _generalSettings.PathToSavedHMData = PathToSavedHMData;
            _generalSettings.SaveHMDataUnloadPeriod = SaveHMDataUnloadPeriod;
        }

        /// <summary>
        /// DelegateCommand для открытия планов.
        /// </summary>
        public ICommand OpenPlans
        {
            get
            {
                return _openPLans ?? (_openPLans = new RelayCommand(OpenPlansMethod));
            }
        }

        private void OpenPlansMethod(object obj)
        {
            // Owner is null, so the window is not tied to any parent; ShowDialog still blocks
            // until it is closed.
            McStyledWindow win = new McStyledWindow
            {
                ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                MinWidth = 980,
                MinHeight = 720,
                Width = 980,
                Height = 720,
                Content = _heatMapPlanEditorKostyl,
                Title = Strings.Configurator.PlansEditor.RootPlan,
                Owner = null
            };
            win.ShowDialog();
            win.Content = null;
        }

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Событие, что свойство изменилось.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Метод для вызова события, что свойство изменилось.
        /// </summary>
        /// <param name="name">Имя свойства.</param>
        public void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        /// <summary>
        /// Получить основные настройки канала карт тепла.
        /// </summary>
        /// <returns>Основные настройки канала карт тепла.</returns>
        public HeatMapGeneralSettings receiveGeneralSettings()
        {
            // Returns the same object the view model writes to, so changes made by SaveSettings
            // are visible to the caller.
            return _generalSettings;
        }

        /// <summary>
        /// Получить настройки канала карт тепла.
        /// </summary>
        /// <returns>Настройки канала карт тепла.</returns>
        public HeatMapChannelSpecificSettings GetChannelSettings()
        {
            return _settings;
        }

        #region Fields

        private ICommand _chooseDirToSaveHMData;
        private ICommand _saveSettings;
        private ICommand _openPLans;

        #endregion Fields
    }
}
