/*
 * A dialog for editing one channel's plate-recognition settings. Initialize fetches core settings
 * from the server on a background thread, fills in ChannelSettings, and builds country and
 * template view models from the parser and the saved checked map. When the server call fails, it
 * shows an error text instead. Template view models report selection changes to their country, and
 * unchecking a country clears its templates. The button handlers open sub-dialogs that edit
 * ChannelSettings in place. Confirm writes the password and checked countries back and closes with
 * DialogResult true, which tells the caller to read Settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Gardalor.Analysis;
using GUISDK.Controls;
using GUISDK.Helpers;
using Localization.Strings;
using Localization.Strings.AutoVPRSPlugin;
using PlateRecognition.Client.Common;
using PlateRecognition.Client.Configurator.Common;
using PlateRecognition.Client.Configurator.Common.AutoSavePlateDirectoryEditor;
using PlateRecognition.Client.Configurator.Common.DirectoryEditor;
using PlateRecognition.Common;
using PlateRecognition.Common.CountryParsing;
using PlateRecognition.Common.Settings.AutoMarshal;

namespace PlateRecognition.Client.Configurator.AutoMarshalSettingsEditor
{
    /// <summary>
    /// Exposes a Stencil's number, image and id read-only and adds a selection flag that notifies
    /// its owning country.
    /// </summary>
    public class AutoTemplate : BaseViewModel
    {
        private readonly Stencil _stencil;

        public AutoTemplate(Stencil stencil)
        {
            _stencil = stencil;
        }

        public event Action TemplateCheckedChanged;

        public int TemplateNumber => _stencil.TemplateNumber;


        public System.Windows.Media.Imaging.BitmapSource TemplateImage => _stencil.Image;


        public string Id => _stencil.Id;

        public bool IsSelected
        {
            get => NotifyPropertyGet(() => IsSelected);
            set
            {
                NotifyPropertySet(() => IsSelected, value);
                // Raised after every assignment, even one that repeats the current value.
                // AddCountriesAndTemplates wires it to the owning CountryWithTemplates.
                TemplateCheckedChanged?.Invoke();
            }
        }
    }

    /// <summary>
    /// A country row. Whenever a template's selection changes, the country follows whether any
    /// template is checked. Unchecking the country clears all its templates. Checking it leaves
    /// them unchanged, so a country can be selected with no templates.
    /// </summary>
    public class CountryWithTemplates : BaseViewModel
    {
        public CountryWithTemplates()
        {
            AutoTemplates = new ObservableCollection<AutoTemplate>();
        }

        public Country Country { get; set; }


        public ObservableCollection<AutoTemplate> AutoTemplates { get; set; }

        public bool IsSelected
        {
            get => NotifyPropertyGet(() => IsSelected);
            set
            {
                NotifyPropertySet(() => IsSelected, value);
                // Each uncheck re-enters through CheckCountryIfAnyTemplateChecked. With two
                // checked templates, clearing the first sets the country back to true (the second
                // is still checked), and clearing the second sets it to false. That last call sees
                // no checked template, so the recursion stops with everything unchecked.
                if (!value && IsAnyTemplateChecked())
                    UncheckAllTemplates();
            }
        }

        public void CheckCountryIfAnyTemplateChecked()
        {
            // Called through each template's TemplateCheckedChanged.
            IsSelected = IsAnyTemplateChecked();
        }

        private bool IsAnyTemplateChecked()
        {
            return AutoTemplates.Any(template => template.IsSelected);
        }

        private void UncheckAllTemplates()
        {
            foreach (var template in AutoTemplates)
                template.IsSelected = false;
        }
    }

    /// <summary>
    ///     AutoMarshalSettingsEditor.xaml
    /// </summary>
    public partial class AutoMarshalSettingsEditor : INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies server core settings and forwards live frames to the size, zone and direction
        /// dialogs.
        /// </summary>
        private readonly Gardalor.Analysis.ISettingsHost _settingsHost;
        private CountryWithTemplates _selectedCountry;
        private ObservableCollection<CountryWithTemplates> _countriesWithTemplates;
        private ObservableCollection<AutoTemplate> _templates;
        /// <summary>
        /// Kept from a successful Initialize so restoring defaults can clone
        /// ChannelDefaultSettings. It stays null when the server call failed.
        /// </summary>
        private ServerCoreSettings _serverSettings;
        private string _pluginVersion;
        private bool _isErrorOccured;
        private bool _isLoading;

        /// <summary>
        /// IsLoading stays true until Initialize gets a server reply. Countries are filled later by
        /// Initialize.
        /// </summary>
        public AutoMarshalSettingsEditor(SettingsEditorDataContext settings, Gardalor.Analysis.ISettingsHost settingsHost)
        {
            InitializeComponent();
            DataContext = this;
            IsLoading = true;
            _settingsHost = settingsHost;
            Settings = settings;
            _countriesWithTemplates = new ObservableCollection<CountryWithTemplates>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<CountryWithTemplates> CountriesWithTemplates
        {
            get => _countriesWithTemplates;
            set
            {
                _countriesWithTemplates = value;
                NotifyPropertyChanged(nameof(CountriesWithTemplates));
            }
        }

        public ObservableCollection<AutoTemplate> Templates
        {
            get => _templates;
            set
            {
                _templates = value;
                NotifyPropertyChanged(nameof(Templates));
            }
        }

        public CountryWithTemplates SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                // A null selection is ignored and keeps the previous country, but the change is
                // still announced.
                if (value != null)
                {
                    _selectedCountry = value;
                    // Templates refers to the same collection as the country's, so checks made in
                    // the template list are seen by the country's Any and by
                    // GetCheckedCountriesWithTemplates.
                    Templates = SelectedCountry.AutoTemplates;
                    // For a country without templates, FirstOrDefault gives null and clears the
                    // list selection.
                    CountryTemplates.SelectedItem = Templates.FirstOrDefault();
                }
                NotifyPropertyChanged(nameof(SelectedCountry));
            }
        }

        /// <summary>
        /// Not stored. Each read converts ChannelSettings.PlateProbabilityMin through
        /// QualityConverter, and each write converts back.
        /// </summary>
        public DetectionQuality DetectionQuality
        {
            get => QualityConverter.GetQuality(Settings.ChannelSettings.PlateProbabilityMin);
            set
            {
                Settings.ChannelSettings.PlateProbabilityMin = QualityConverter.GetValue(value);
                NotifyPropertyChanged(nameof(DetectionQuality));
            }
        }

        public string PluginVersion
        {
            get => _pluginVersion;
            set
            {
                _pluginVersion = value;
                NotifyPropertyChanged(nameof(PluginVersion));
            }
        }

        public bool IsErrorOccured
        {
            get => _isErrorOccured;
            private set
            {
                _isErrorOccured = value;
                NotifyPropertyChanged(nameof(IsErrorOccured));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            private set
            {
                _isLoading = value;
                NotifyPropertyChanged(nameof(IsLoading));
            }
        }

        public SettingsEditorDataContext Settings { get; private set; }

        /// <summary>
        /// The body is wrapped in try/catch because exceptions from async void cannot reach a
        /// caller. A null Settings returns early and leaves IsLoading true.
        /// </summary>
        public async void Initialize()
        {
            try
            {
                if (Settings == null)
                    return;

                var coreSettings =
                    await GetInfoFromServerAsync() as ServerCoreSettings;
                // Loading ends whether or not the server answered.
                IsLoading = false;
                if (coreSettings != null)
                {
                    IsErrorOccured = false;
                    _serverSettings = coreSettings;
                    if (Settings.ChannelSettings == null)
                    {
                        // This writes IsRoadMode into the server's default object itself.
                        // _serverSettings holds that same object, so a later restore-defaults
                        // clone carries the same fast-mode value.
                        coreSettings.ChannelDefaultSettings.ModuleEnableFastMode =
                            coreSettings.CoreParameters.IsRoadMode;
                        Settings.ChannelSettings = coreSettings.ChannelDefaultSettings.Clone();
                    }
                    else
                        Settings.ChannelSettings.ModuleEnableFastMode = coreSettings.CoreParameters.IsRoadMode;

                    // The parser is built only from countries the server reports. Saved checks for
                    // other countries are not loaded, so the next confirm drops them.
                    var parser = new ClientCountryParser(coreSettings.CoreParameters.AvailableCountries);
                    AddCountriesAndTemplates(parser, Settings.GeneralSettings.CheckedCountries);
                    // Taken after sorting, so the alphabetically first country is selected.
                    SelectedCountry = CountriesWithTemplates.FirstOrDefault();
                    PluginVersion = WindowPluginSettings.Version + " " + coreSettings.CoreParameters.ModuleInfo;
                }
                else
                {
                    IsErrorOccured = true;
                    // The failure message is stored as the version text and also shown through
                    // PluginVersion.
                    Settings.GeneralSettings.Version = Messages.ModuleNotFoundMessage + " " +
                                                       Messages.CheckServerMessage + " " +
                                                       Messages.InstallMessage + " " +
                                                       global::Localization.Strings.AutoVPRSPlugin.Plugin.Name.ToLowerInvariant() + ".";
                    if (Settings.ChannelSettings == null)
                        Settings.ChannelSettings = new AutoMarshalChannelSettings();
                    // Null marks fast mode as unknown when there is no server reply.
                    Settings.ChannelSettings.ModuleEnableFastMode = null;
                    PluginVersion = Settings.GeneralSettings.Version;
                }

                // A successful reply can still carry the server error text inside its module info,
                // which also counts as an error.
                if (PluginVersion != null && PluginVersion.Contains(Messages.ServerErrorMessage))
                    IsErrorOccured = true;

                Port.Text = Settings.GeneralSettings.Port.ToString(CultureInfo.InvariantCulture);
                // Set from code because PasswordBox.Password cannot be data-bound in WPF.
                // OnConfirmButtonClicked reads it back the same way.
                Password.Password = Settings.GeneralSettings.Password;
                DataContext = this;
            }
            catch (Exception e)
            {
                PlateRecognitionCommon.Logger.LogException(e, "Plates recognition module (Light). Failed to initialize module.");
            }
        }

        /// <summary>
        /// checkedCountries maps a country id to the ids of its checked stencils. A country key
        /// with an empty list means the country is checked with no templates.
        /// </summary>
        private void AddCountriesAndTemplates(ICountriesParser parser, Dictionary<string, List<string>> checkedCountries)
        {
            foreach (var country in parser.GetAllCountries)
            {
                var countryWithTemplate = new CountryWithTemplates();
                countryWithTemplate.Country = country;
                foreach (var stencil in parser.GetTemplatesForCountry(country))
                {
                    var template = new AutoTemplate(stencil);
                    countryWithTemplate.AutoTemplates.Add(template);
                    // Subscribing before setting IsSelected lets each loaded check mark the
                    // country as well. For example, saved {X: [a]} with templates a and b gives
                    // a=true, then the country becomes true, and b=false keeps the country true.
                    template.TemplateCheckedChanged += countryWithTemplate.CheckCountryIfAnyTemplateChecked;
                    if (checkedCountries.ContainsKey(country.Id))
                    {
                        var selectedTemplates = checkedCountries[country.Id];
                        template.IsSelected = selectedTemplates.Contains(stencil.Id);
                    }
                }

                // Final country state comes from key presence alone, which also restores countries
                // saved with an empty template list.
                countryWithTemplate.IsSelected = checkedCountries.ContainsKey(country.Id);
                CountriesWithTemplates.Add(countryWithTemplate);
            }

            SortCountriesByName();
        }

        /// <summary>
        /// Reorders the existing collection with Move instead of replacing it, so bindings to
        /// CountriesWithTemplates keep the same instance.
        /// </summary>
        private void SortCountriesByName()
        {
            var sortedCopyOfCountries = _countriesWithTemplates.ToList();
            sortedCopyOfCountries = sortedCopyOfCountries.OrderBy(x => x.Country.Name).ToList();
            // The last position needs no move once the others are placed. For [C,A,B] sorted to
            // [A,B,C]: A moves from 1 to 0 giving [A,C,B], then B moves from 2 to 1 giving
            // [A,B,C].
            for (int i = 0; i < sortedCopyOfCountries.Count - 1; i++)
                _countriesWithTemplates.Move(_countriesWithTemplates.IndexOf(sortedCopyOfCountries[i]), i);
        }

        private async Task<ServerCoreSettings> GetInfoFromServerAsync()
        {
            try
            {
                // Runs the host call on the thread pool to keep the UI responsive. A result of
                // another type becomes null through the as cast, which Initialize treats as a
                // failure.
                return await Task.Run(() => _settingsHost.GetAdditionalInfoFromServer() as ServerCoreSettings);
            }
            catch (Exception e)
            {
                PlateRecognitionCommon.Logger.LogException(e, "Автономера Light. Ошибка при получении данных с сервера.");
                return null;
            }
        }


        private void FrameSavingSettingsButtonClicked(object sender, RoutedEventArgs e)
        {
            var autoSavePlatesDirectoryEditorView = new AutoSavePlatesDirectoryEditorView();
            // The sub-dialog edits its own view model. Path and size are copied back only when the
            // dialog returns true.
            var autoSavePlatesDirectoryEditorVm = new AutoSavePlatesDirectoryEditorVm(
                Settings.ChannelSettings.AutoSaveFullPath,
                Settings.ChannelSettings.AutoSaveMaxFolderSize);
            autoSavePlatesDirectoryEditorView.DataContext = autoSavePlatesDirectoryEditorVm;
            var isDialogOk = autoSavePlatesDirectoryEditorView.ShowDialog();
            if (isDialogOk.HasValue && isDialogOk.Value)
            {
                Settings.ChannelSettings.AutoSaveFullPath = autoSavePlatesDirectoryEditorVm.AutoSaveFullPath;
                Settings.ChannelSettings.AutoSaveMaxFolderSize = autoSavePlatesDirectoryEditorVm.MaxAutoSaveFolderSize;
            }
        }

        private void OnSetDirectionButtonClicked(object sender, RoutedEventArgs e)
        {
            var win = new DirectionEditorView();
            var dirEditorVm = new DirectionEditorViewModel(Settings.ChannelSettings.PluginMotionDirection, true);
            win.DataContext = dirEditorVm;
            // Routes live frames to the direction editor while it is open.
            _settingsHost.SetFramesHandler(dirEditorVm.OnNewFrameCame);
            var dialogResult = win.ShowDialog();
            if (dialogResult != null && dialogResult.Value)
                Settings.ChannelSettings.PluginMotionDirection = dirEditorVm.Dir;
        }

        private void NumericOnly(object sender, TextCompositionEventArgs e)
        {
            // IsTextNumeric returns true when the text contains a non-digit, and Handled=true
            // blocks that input. So "5" is typed, while "a" is rejected.
            e.Handled = IsTextNumeric(e.Text);
        }

        private static bool IsTextNumeric(string text)
        {
            var re = new Regex("[^0-9]"); //regex that matches disallowed text
            return re.IsMatch(text);
        }

        private void OnRestoreDefaultsButtonClicked(object sender, RoutedEventArgs e)
        {
            if (!McMessageBox.ConfirmDlg(this, global::Localization.Strings.Configurator.ChannelSettingsEditor.ClearSettingsDialogText))
                return;

            // A fresh context replaces the current one. It gets server defaults only when they
            // were fetched.
            var settings = new SettingsEditorDataContext {IsEnabled = true};
            if (_serverSettings?.ChannelDefaultSettings != null)
                settings.ChannelSettings = _serverSettings.ChannelDefaultSettings.Clone();

            Settings = settings;
            DataContext = this;
            // DialogResult true tells the caller to take the new Settings just like a confirm.
            DialogResult = true;
            Close();
            McMessageBox.ShowInfo(this, global::Localization.Strings.Configurator.ChannelTab.SettingsSuccessCleaned);
        }

        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OnConfirmButtonClicked(object sender, RoutedEventArgs e)
        {
            Settings.GeneralSettings.Password = Password.Password;
            // The checked map is rebuilt from the view models rather than kept in sync while
            // editing.
            Settings.GeneralSettings.CheckedCountries = GetCheckedCountriesWithTemplates();
            Settings.ChannelSettings.UseConfCountrySettings = true;

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Builds the map that AddCountriesAndTemplates reads on the next load. Only selected
        /// countries appear, each with the ids of its checked templates, possibly none.
        /// </summary>
        private Dictionary<string, List<string>> GetCheckedCountriesWithTemplates()
        {
            var countriesWithTemplates = new Dictionary<string, List<string>>();
            var checkedCountries =
                CountriesWithTemplates.Where(c => c.IsSelected);
            foreach (var country in checkedCountries)
            {
                var checkedTemplates = country.AutoTemplates
                    .Where(template => template.IsSelected)
                    .Select(template => template.Id)
                    .ToList();
                countriesWithTemplates[country.Country.Id] = checkedTemplates;
            }

            return countriesWithTemplates;
        }

        private void NotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        private void OnSetMinimumPlateSizeButtonClicked(object sender, RoutedEventArgs e)
        {
            var wnd = new SizeSetterWindow
            {
                Title = WindowPluginSettings.TitleMinSize,
                CloseDialogName = PlateSizeWindow.PlateSize,
                HelpText = PlateSizeWindow.TbSizeWindow
            };
            _settingsHost.SetFramesHandler(wnd.OnNewFrameCame);
            // Slider values are fractions of the frame size.
            double width = MinimumPlateWidthSlider.Value;
            double height = MinimumPlateHeightSlider.Value;

            // Centres the current size in the frame. For a width of 0.2, X = 0.5 - 0.1 = 0.4.
            wnd.Value = new Rect(0.5 - width / 2, 0.5 - height / 2, width, height);
            var dialogResult = wnd.ShowDialog();
            if (dialogResult != null && dialogResult.Value)
            {
                // The result is capped at half the frame and rounded to two decimals. A width of
                // 0.637 becomes 0.5, and 0.234 becomes 0.23.
                MinimumPlateWidthSlider.Value = Math.Round(Math.Min(wnd.Value.Width, 0.5), 2);
                MinimumPlateHeightSlider.Value = Math.Round(Math.Min(wnd.Value.Height, 0.5), 2);
            }
        }

        private void OnSetMaximumPlateSizeButtonClicked(object sender, RoutedEventArgs e)
        {
            var wnd = new SizeSetterWindow
            {
                Title = WindowPluginSettings.TitlemaxSize,
                CloseDialogName = PlateSizeWindow.PlateSize,
                HelpText = PlateSizeWindow.TbSizeWindow
            };
            _settingsHost.SetFramesHandler(wnd.OnNewFrameCame);
            double width = MaximumPlateWidthSlider.Value;
            double height = MaximumPlateHeightSlider.Value;


            // Same centring as the minimum-size dialog, using the maximum sliders.
            wnd.Value = new Rect(0.5 - width / 2, 0.5 - height / 2, width, height);
            var dialogResult = wnd.ShowDialog();
            if (dialogResult != null && dialogResult.Value)
            {
                // Same cap at 0.5 and two-decimal rounding as for the minimum size.
                MaximumPlateWidthSlider.Value = Math.Round(Math.Min(wnd.Value.Width, 0.5), 2);
                MaximumPlateHeightSlider.Value = Math.Round(Math.Min(wnd.Value.Height, 0.5), 2);
            }
        }

        private void OnSetupSearchZonesButtonClicked(object sender, RoutedEventArgs e)
        {
            var wnd = new SizeSetterWindow
            {
                Title = WindowPluginSettings.TitleZones,
                CloseDialogName = PAZoneEditor.Zones,
                HelpText = PAZoneEditor.TbPAZone,
                IsNeedShowRectValues = false
            };

            _settingsHost.SetFramesHandler(wnd.OnNewFrameCame);

            // Starts from the stored recognition area in frame fractions, not a centred rectangle.
            wnd.Value = Settings.ChannelSettings.RecognitionArea;
            var dialogResult = wnd.ShowDialog();
            if (dialogResult != null && dialogResult.Value)
            {
                // Each component is capped at 1.0 and rounded to two decimals independently.
                var areaX = Math.Round(Math.Min(wnd.Value.X, 1.0), 2);
                var areaY = Math.Round(Math.Min(wnd.Value.Y, 1.0), 2);
                var areaWidth = Math.Round(Math.Min(wnd.Value.Width, 1.0), 2);
                var areaHeight = Math.Round(Math.Min(wnd.Value.Height, 1.0), 2);
                Settings.ChannelSettings.RecognitionArea = new Rect(areaX,
                    areaY,
                    areaWidth,
                    areaHeight);
            }
        }

        private void OnMinimumPlateWidthSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Shows the fraction as a whole percent, truncated. A value of 0.257 shows as 25.
            int value = (int) (e.NewValue * 100);
            MinPlateWidth.Text = string.Format(AutomarshalPluginSettings.MinPlateWidth, value);
        }

        private void OnMinimumPlateHeightSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int value = (int) (e.NewValue * 100);
            MinPlateHeight.Text = string.Format(AutomarshalPluginSettings.MinPlateHeight, value);
        }

        private void OnMaximumPlateWidthSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int value = (int) (e.NewValue * 100);
            MaxPlateWidth.Text = string.Format(AutomarshalPluginSettings.MaxPlateWidth, value);
        }

        private void OnMaximumPlateHeightSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int value = (int) (e.NewValue * 100);
            MaxPlateHeight.Text = string.Format(AutomarshalPluginSettings.MaxPlateHeight, value);
        }
    }
}
