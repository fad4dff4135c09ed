/*
 * Lets a user edit one camera's plate recognition plugin settings in a WPF dialog, working
 * directly on the Settings object passed in. The constructor only stores its inputs; Initialize
 * then fetches server data on a background thread, builds the sorted country and template list,
 * and restores which entries were checked from either the locally saved or the server country
 * list. The button handlers open child editors, register them with the host for live frames where
 * needed, and copy values back into Settings.ChannelSettings only when a child returns true.
 * Confirm turns the checked entries into the stored country list, validates required values and
 * closes with a true result. AutoTemplate and CountryWithTemplates keep a country's check box and
 * its templates' check boxes in step through the TemplateCheckedChanged event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gardalor.Analysis;
using AutoVPRSPlugin;
using GUISDK.Controls;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;
using PlateRecognition.Client.Common;
using PlateRecognition.Client.Configurator.Common;
using PlateRecognition.Common;
using Settings = AutoVPRSPlugin.Settings;

namespace PlateRecognition.Client.Configurator.CalvaraSettingsEditor
{
    public partial class CalvaraSettingsEditor : INotifyPropertyChanged
    {
        /// <summary>
        /// The host both fetches server data and routes live camera frames to the child editors;
        /// the camera id is used only by the plate size editor.
        /// </summary>
        private readonly ISettingsHost _settingsHost;
        private readonly Guid _cameraId;
        private CountryWithTemplates _selectedCountry;
        private ObservableCollection<CountryWithTemplates> _countriesWithTemplates;
        private ObservableCollection<AutoTemplate> _templates;
        /// <summary>
        /// Channel settings taken from the server reply in Initialize; while this is null, the step
        /// that restores checked countries, port and password is skipped.
        /// </summary>
        private ChannelSettings _serverSettings;
        private string _pluginVersion;
        private bool _isErrorOccured;
        private bool _isLoading;

        /// <summary>
        /// Does no loading: the list stays empty and IsLoading stays true until Initialize runs and
        /// the server answers. pluginSettings may be null, in which case Initialize returns at
        /// once.
        /// </summary>
        public CalvaraSettingsEditor(AutoVPRSPlugin.Settings pluginSettings, ISettingsHost settingsHost, Guid cameraId)
        {
            InitializeComponent();

            DataContext = this;
            IsLoading = true;
            _settingsHost = settingsHost;
            _cameraId = cameraId;
            Settings = pluginSettings;
            _countriesWithTemplates = new ObservableCollection<CountryWithTemplates>();
        }

        public ObservableCollection<CountryWithTemplates> CountriesWithTemplates
        {
            get
            {
                return _countriesWithTemplates;
            }

            set
            {
                _countriesWithTemplates = value;
                NotifyPropertyChanged("CountriesWithTemplates");
            }
        }

        public ObservableCollection<AutoTemplate> Templates
        {
            get
            {
                return _templates;
            }

            set
            {
                _templates = value;
                NotifyPropertyChanged("Templates");
            }
        }

        public CountryWithTemplates SelectedCountry
        {
            get
            {
                return _selectedCountry;
            }

            set
            {
                _selectedCountry = value;
                // Templates shares the selected country's own AutoTemplates collection, so checks
                // made in the template list land on that country; a null country clears the list.
                Templates = SelectedCountry?.AutoTemplates;
                NotifyPropertyChanged("SelectedCountry");
            }
        }

        /// <summary>
        /// Has no backing field: the quality level is converted to and from
        /// Settings.ChannelSettings.PlateProbabilityMin on every access, so Settings must be set
        /// before a binding reads it.
        /// </summary>
        public DetectionQuality DetectionQuality
        {
            get
            {
                return QualityConverter.GetQuality(Settings.ChannelSettings.PlateProbabilityMin);
            }

            set
            {
                Settings.ChannelSettings.PlateProbabilityMin = QualityConverter.GetValue(value);
                NotifyPropertyChanged("DetectionQuality");
            }
        }

        public string PluginVersion
        {
            get
            {
                return _pluginVersion;
            }

            set
            {
                _pluginVersion = value;
                NotifyPropertyChanged("PluginVersion");
            }
        }

        public bool IsErrorOccured
        {
            get
            {
                return _isErrorOccured;
            }

            private set
            {
                _isErrorOccured = value;
                NotifyPropertyChanged("IsErrorOccured");
            }
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            private set
            {
                _isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        public Settings Settings { get; private set; }

        /// <summary>
        /// Must be called after construction. Because it is async void, callers cannot await it and
        /// any failure is only logged.
        /// </summary>
        public async void Initialize()
        {
            try
            {
                // With no settings supplied, IsLoading stays true and the list stays empty.
                if (Settings == null)
                {
                    return;
                }
                var infoFromServer = await GetInfoFromServerAsync();
                IsLoading = false;
                if (infoFromServer != null)
                {
                    IsErrorOccured = false;
                    // A reply without ChannelSettings leaves this null, which skips the restoring
                    // block below.
                    _serverSettings = ((Settings)infoFromServer).ChannelSettings;
                    // The fast mode flag is taken from the server copy and may be null; a null
                    // value is reported as a missing key further down.
                    Settings.ChannelSettings.ModuleEnableFastMode = ((Settings)infoFromServer).ChannelSettings?.ModuleEnableFastMode;
                    Settings.GeneralSettings.Version = ((Settings)infoFromServer).GeneralSettings != null ? ((Settings)infoFromServer).GeneralSettings
                        .Version : "";
                    PluginVersion = Strings.AutoVPRSPlugin.WindowPluginSettings.Version + " " + Settings.GeneralSettings.Version;
                    // Provisional; it is replaced by the locally stored password once server
                    // channel settings are present.
                    Password.Password = ((Settings)infoFromServer).GeneralSettings?.Password ?? "";

                    var countries = infoFromServer.AllAllowedCountries;
                    if (countries != null)
                    {
                        AddCountriesAndTemplates(countries);

                        // AddCountriesAndTemplates has already sorted the list, so this picks the
                        // alphabetically first country, and its templates fill Templates.
                        SelectedCountry = CountriesWithTemplates.FirstOrDefault();
                    }
                }
                else
                {
                    // A null reply means the server call failed or returned another type; the
                    // version line is reused to show the error text.
                    IsErrorOccured = true;
                    Settings.GeneralSettings.Version = Strings.AutoVPRSPlugin.Messages.ModuleNotFoundMessage + " " +
                                          Strings.AutoVPRSPlugin.Messages.CheckServerMessage + " " +
                                          Strings.AutoVPRSPlugin.Messages.InstallMessage + " " +
                                          Strings.AutoVPRSPlugin.Plugin.Name.ToLowerInvariant() + ".";
                    PluginVersion = Settings.GeneralSettings.Version;
                }
                if (Settings != null && _serverSettings != null)
                {
                    // The locally stored country list is used whenever either side has
                    // UseConfCountrySettings set; confirming this dialog sets that flag locally,
                    // so after a save the saved list is used. Otherwise the server's list is used.
                    var countries = Settings.ChannelSettings.UseConfCountrySettings || _serverSettings.UseConfCountrySettings 
                        ? Settings.ChannelSettings.AutoVPRSCountries : _serverSettings.AutoVPRSCountries;

                    foreach (var countryWithTemplates in CountriesWithTemplates)
                    {
                        // Countries are matched by DllName only.
                        var country = countries.FirstOrDefault(c => c.DllName == countryWithTemplates.Country.DllName);
                        if (country != null)
                        {
                            countryWithTemplates.IsSelected = true;
                            foreach (var template in countryWithTemplates.AutoTemplates)
                            {
                                // Each assignment fires TemplateCheckedChanged, which resets the
                                // country's IsSelected to whether any of its templates is checked.
                                // A listed country whose templates were all left out therefore
                                // ends unchecked, while one with no templates at all stays
                                // checked.
                                template.IsSelected =
                                    country.AutoTemplates.Exists(templateNumber => templateNumber == template.TemplateNumber);
                            }
                        }
                    }
                    // Invariant culture keeps the port free of group separators.
                    Port.Text = Settings.GeneralSettings.Port.ToString(CultureInfo.InvariantCulture);
                    Password.Password = Settings.GeneralSettings.Password;
                    // The version shown here is the one copied from the server above; a null fast
                    // mode flag replaces it with the no-key message and flags an error.
                    PluginVersion = Strings.AutoVPRSPlugin.WindowPluginSettings.Version + " " + Settings.GeneralSettings.Version;
                    var enableFast = Settings.ChannelSettings.ModuleEnableFastMode;
                    if (enableFast == null)
                    {
                        PluginVersion = Strings.AutoVPRSPlugin.WindowPluginSettings.NoKey + " " +
                                      Strings.AutoVPRSPlugin.WindowPluginSettings.NoKeyMessage1 + " " +
                                      Strings.AutoVPRSPlugin.WindowPluginSettings.NoKeyMessage2;
                        IsErrorOccured = true;
                    }
                }
                DataContext = this;
            }
            catch (Exception e)
            {
                PlateRecognitionCommon.Logger.LogException(e, "Plates recognition module (Complete). Failed to initialize module.");
            }
        }

        private void AddCountriesAndTemplates(List<CalvaraCountry> countries)
        {
            foreach (var country in countries)
            {
                // Prefixes the head name in parentheses unless it is already present, so running
                // this twice on the same objects does not double it: head "EU" with name "Germany"
                // gives "(EU) Germany". The CalvaraCountry objects are edited in place.
                var countryHaveHead = !string.IsNullOrEmpty(country.CountryHeadName);
                var countryNameContainsHead = country.CountryName.Contains($"({country.CountryHeadName})");
                
                if (countryHaveHead && !countryNameContainsHead)
                {
                    country.CountryName = $"({country.CountryHeadName}) {country.CountryName}";
                }

                var countryWithTemplates = new CountryWithTemplates { Country = country };
                foreach (var template in country.Templates)
                {
                    var bitmap = CreateBitmap(template.TemplateImage);
                    var autoTemplate = new AutoTemplate
                        {TemplateNumber = template.TemplateNumber, TemplateImage = bitmap};

                    countryWithTemplates.AutoTemplates.Add(autoTemplate);
                    // Links each template to its country, so checking or unchecking any template
                    // recomputes the country's check state.
                    autoTemplate.TemplateCheckedChanged += countryWithTemplates.CheckCountryIfAnyTemplateChecked;
                }
                CountriesWithTemplates.Add(countryWithTemplates);
            }
            SortCountriesByName();
        }

        /// <summary>
        /// Reorders the existing collection with Move instead of replacing it, so the bound list
        /// keeps the same instance. The loop stops one short because, once the first Count - 1
        /// items are placed, the last is already in position: [C, A, B] becomes [A, C, B] after
        /// moving A from 1 to 0, then [A, B, C] after moving B from 2 to 1.
        /// </summary>
        private void SortCountriesByName()
        {
            var sortedList = _countriesWithTemplates.ToList();
            sortedList = sortedList.OrderBy(x => x.Country.CountryName).ToList();
            for (var i = 0; i < sortedList.Count - 1; i++)
            {
                _countriesWithTemplates.Move(_countriesWithTemplates.IndexOf(sortedList[i]), i);
            }
        }

        /// <summary>
        /// Returns null when the bytes are null or cannot be decoded; the error is logged and the
        /// template has no image.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapSource CreateBitmap(byte[] imageBytes)
        {
            System.Windows.Media.Imaging.BitmapSource bitmap = null;
            try
            {
                using (var stream = new MemoryStream(imageBytes))
                {
                    var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                    bitmapImage.BeginInit();
                    // OnLoad reads the whole image during EndInit, which is needed because the
                    // stream is disposed when the using block ends.
                    bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();

                    bitmap = bitmapImage;
                }
            }
            catch (Exception e)
            {
                PlateRecognitionCommon.Logger.LogException(e, "Plates recognition module (Complete). Unable to create plate bitmap.");
            }
            return bitmap;
        }

        /// <summary>
        /// Runs the blocking host call on the thread pool so the window stays responsive. It
        /// returns null when the call throws or returns an object of another type, and Initialize
        /// treats that as module not found.
        /// </summary>
        private async Task<SettingsWithAllowedCountries> GetInfoFromServerAsync()
        {
            try
            {
                return await Task.Run(() => _settingsHost.GetAdditionalInfoFromServer() as SettingsWithAllowedCountries);
            }
            catch (Exception e)
            {
                PlateRecognitionCommon.Logger.LogException(e, "Автономера Complete. Ошибка при получении данных с сервера.");
            }
            return null;
        }

        /// <summary>
        /// Routes the host's live frames to the zone editor while it is open; the zones are written
        /// back only when the dialog returns true.
        /// </summary>
        private void OnSetSearchZonesButtonClicked(object sender, RoutedEventArgs e)
        {
            var paZoneEditorWindow = new PaZoneEditorWindow { Title = Strings.AutoVPRSPlugin.WindowPluginSettings.TitleZones };
            _settingsHost.SetFramesHandler(paZoneEditorWindow.OnNewFrameCame);
            paZoneEditorWindow.ValueZones = Settings.ChannelSettings.FrameAnalisedZones;
            var dialogResult = paZoneEditorWindow.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                Settings.ChannelSettings.FrameAnalisedZones = paZoneEditorWindow.ValueZones;
            }
        }
        
        private void OnSetPlateSizeButtonClicked(object sender, RoutedEventArgs e)
        {
            // The size editor gets the template highlighted in the list, else the first checked
            // template of any country, else the first template of the selected country, else null.
            var templateFile = CountryTemplates.SelectedItem as AutoTemplate;
            if (templateFile == null)
            {
                templateFile = FindFirstSelectedTemplate();
            }
            var sizesSetterWindow = new SizesSetterWindow(templateFile, Settings.ChannelSettings.PlateMinSize, Settings.ChannelSettings.PlateMaxSize, _cameraId)
            {
                Title = Strings.AutoVPRSPlugin.WindowPluginSettings.PlateSizesSettings
            };
            _settingsHost.SetFramesHandler(sizesSetterWindow.OnNewFrameCame);

            var dialogResult = sizesSetterWindow.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // The min and max sizes are copied back only on a true dialog result.
                Settings.ChannelSettings.PlateMinSize = sizesSetterWindow.MinWidth;
                Settings.ChannelSettings.PlateMaxSize = sizesSetterWindow.MaxWidth;
            }

        }

        /// <summary>
        /// Scans countries in their sorted display order and returns the first checked template
        /// found.
        /// </summary>
        private AutoTemplate FindFirstSelectedTemplate()
        {
            foreach (var country in CountriesWithTemplates)
            {
                var selectedTemplate = country.AutoTemplates.FirstOrDefault(template => template.IsSelected);
                if (selectedTemplate != null)
                {
                    return selectedTemplate;
                }
            }
            return Templates?.FirstOrDefault();
        }
        
        /// <summary>
        /// Edits the auto-save path and the folder size limit through a separate view model; the
        /// values are copied back only when the dialog returns true.
        /// </summary>
        private void FrameSavingSettingsButtonClicked(object sender, RoutedEventArgs e)
        {
            var editor = new Common.AutoSavePlateDirectoryEditor.AutoSavePlatesDirectoryEditorView();
            var vm = new Common.AutoSavePlateDirectoryEditor.AutoSavePlatesDirectoryEditorVm(Settings.ChannelSettings.AutoSaveFullPath, Settings.ChannelSettings.AutoSaveMaxFolderSize);
            editor.DataContext = vm;
            var dialogResult = editor.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                Settings.ChannelSettings.AutoSaveFullPath = vm.AutoSaveFullPath;
                Settings.ChannelSettings.AutoSaveMaxFolderSize = vm.MaxAutoSaveFolderSize;
            }
        }
        
        /// <summary>
        /// The direction editor's view model receives live frames from the host; its direction is
        /// stored only on a true dialog result.
        /// </summary>
        private void OnSetDirectionButtonClicked(object sender, RoutedEventArgs e)
        {
            var view = new PlateRecognition.Client.Configurator.Common.DirectoryEditor.DirectionEditorView();
            var viewModel = new Common.DirectoryEditor.DirectionEditorViewModel(Settings.ChannelSettings.PluginMotionDirection, false);
            view.DataContext = viewModel;
            _settingsHost.SetFramesHandler(viewModel.OnNewFrameCame);

            var dialogResult = view.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                Settings.ChannelSettings.PluginMotionDirection = viewModel.Dir;
            }
        }

        /// <summary>
        /// Setting Handled stops the typed text from reaching the box, so input is blocked whenever
        /// the helper returns true.
        /// </summary>
        private void NumericOnly(object sender, TextCompositionEventArgs e)
        {
            e.Handled = PlateNumberHelper.IsTextNumeric(e.Text);
        }

        /// <summary>
        /// After confirmation, replaces Settings with a new object that has default channel
        /// settings and UseConfCountrySettings set, then closes with a true result so the caller
        /// receives the defaults.
        /// </summary>
        private void OnRestoreDefaultsButtonClicked(object sender, RoutedEventArgs e)
        {
            if (!McMessageBox.ConfirmDlg(this, Strings.Configurator.ChannelSettingsEditor.ClearSettingsDialogText))
            {
                return;
            }
            Settings = new Settings { ChannelSettings = ChannelSettings.Default(), IsEnabled = true };
            Settings.ChannelSettings.UseConfCountrySettings = true;
            DataContext = this;
            DialogResult = true;
            Close();
            McMessageBox.ShowInfo(this, Strings.Configurator.ChannelTab.SettingsSuccessCleaned);
        }

        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Writes the password and the checked countries into Settings before validation, so these
        /// changes stay in Settings even if the user declines to save and the dialog remains open.
        /// Setting UseConfCountrySettings to true makes the next Initialize restore checks from
        /// this list rather than the server's.
        /// </summary>
        private void OnConfirmButtonClicked(object sender, RoutedEventArgs e)
        {
            Settings.GeneralSettings.Password = Password.Password;
            Settings.ChannelSettings.AutoVPRSCountries = GetCheckedCountriesWithTemplates();
            Settings.ChannelSettings.UsedCountries = null;
            Settings.ChannelSettings.UseConfCountrySettings = true;

            string missed;
            var assigned = CheckRecquiredSettings(out missed);
            if (assigned)
            {
                missed = string.Empty;   
            }
            // Records on the channel settings whether the required values are present and which
            // are missing; missed is empty when they are.
            Settings.ChannelSettings.SetAssignedSettings(true, assigned, missed);
            
            // When required values are missing, the user must confirm saving anyway; declining
            // returns and leaves the dialog open.
            if (!assigned && !McMessageBox.ConfirmDlg(null, Strings.AutoVPRSPlugin.WindowPluginSettings.ObligatorySettingsNotSet + missed + Environment.NewLine + Strings.AutoVPRSPlugin.WindowPluginSettings.DoYouWantSave))
            {
                return;
            }            
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Returns false if the minimum width, the maximum width or the recognition zones are
        /// missing, and lists each missing one in missed. Each label is followed by ", ", and the
        /// trailing separator becomes a full stop: two misses give "A, B, " and then "A, B.".
        /// </summary>
        private bool CheckRecquiredSettings(out string missed)
        {
            var result = true;
            missed = string.Empty;
            if (ChannelSettings.MinWidthMissed(Settings.ChannelSettings.PlateMinSize))
            {
                missed = missed + Strings.AutoVPRSPlugin.WindowPluginSettings.MinSize + ", ";
                result = false;
            }
            if (ChannelSettings.MaxWidthMissed(Settings.ChannelSettings.PlateMaxSize))
            {
                missed = missed + Strings.AutoVPRSPlugin.WindowPluginSettings.MaxSize + ", ";
                result = false;
            }
            if (Settings.ChannelSettings.FrameAnalisedZones == null || Settings.ChannelSettings.FrameAnalisedZones.Count == 0)
            {
                missed = missed + Strings.AutoVPRSPlugin.WindowPluginSettings.RecognitionZones + ", ";
                result = false;
            }
            // Any non-empty missed ends with ", ", so this check holds whenever something was
            // missed.
            if (!string.IsNullOrEmpty(missed) && missed[missed.Length - 2] == ',')
            {
                missed = missed.Remove(missed.Length - 2, 2);
                missed = missed + ".";
            } 
            return result;
        }
        
        /// <summary>
        /// Builds the stored form: one entry per checked country with the numbers of its checked
        /// templates. A checked country with no checked templates gets an empty list.
        /// </summary>
        private List<AutoVPRSCountry> GetCheckedCountriesWithTemplates()
        {
            var countries = new List<AutoVPRSCountry>();
            foreach (var countryWithTemplate in CountriesWithTemplates.Where(country => country.IsSelected))
            {
                var countryItem = new AutoVPRSCountry
                {
                    DllName = countryWithTemplate.Country.DllName,
                    FeatureId = countryWithTemplate.Country.FeatureId,
                    AutoTemplates = new List<int>()
                };
                foreach (var template in countryWithTemplate.AutoTemplates.Where(template => template.IsSelected))
                {
                    countryItem.AutoTemplates.Add(template.TemplateNumber);
                }
                countries.Add(countryItem);
            }
            return countries;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is raised only if a listener is attached.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }

    /// <summary>
    /// One template entry of a country. IsSelected raises TemplateCheckedChanged after every
    /// assignment, including those made from code in Initialize and UncheckAllTemplates, not only
    /// those from the UI.
    /// </summary>
    public class AutoTemplate : BaseViewModel
    {
        public event Action TemplateCheckedChanged;
        public int TemplateNumber { get; set; }
        public System.Windows.Media.Imaging.BitmapSource TemplateImage { get; set; }
        public bool IsSelected
        {
            get
            {
                return NotifyPropertyGet(() => IsSelected);
            }
            set
            {
                NotifyPropertySet(() => IsSelected, value);
                TemplateCheckedChanged?.Invoke();
            }
        }
    }

    /// <summary>
    /// Keeps a country's check box in step with its templates: any template change sets it to
    /// whether some template is checked, and unchecking the country unchecks every template.
    /// Checking the country checks no template.
    /// </summary>
    public class CountryWithTemplates : BaseViewModel
    {
        public CountryWithTemplates()
        {
            AutoTemplates = new ObservableCollection<AutoTemplate>();
            UsedAutoTemplates = new ObservableCollection<AutoTemplate>();
        }
        public CalvaraCountry Country { get; set; }
        public ObservableCollection<AutoTemplate> AutoTemplates { get; set; }
        public ObservableCollection<AutoTemplate> UsedAutoTemplates { get; set; }

        public bool IsSelected
        {
            get
            {
                return NotifyPropertyGet(() => IsSelected);
            }
            set
            {
                NotifyPropertySet(() => IsSelected, value);
                // With T1 and T2 checked, unchecking the country clears T1, whose event briefly
                // sets the country back to true because T2 is still checked. Clearing T2 then sets
                // it to false, so the country and all its templates end unchecked.
                if (!value && IsAnyTemplateChecked())
                {
                    UncheckAllTemplates();
                }
            }
        }
        public void CheckCountryIfAnyTemplateChecked()
        {
            IsSelected = IsAnyTemplateChecked();
        }

        private bool IsAnyTemplateChecked()
        {
            return AutoTemplates.Any(template => template.IsSelected);
        }

        private void UncheckAllTemplates()
        {
            foreach (var template in AutoTemplates)
            {
                template.IsSelected = false;
            }
        }
    }
}
