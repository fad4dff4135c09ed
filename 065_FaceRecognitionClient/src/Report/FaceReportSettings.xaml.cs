/*
 * A WPF settings panel that collects report filters (checked channels, an optional time range,
 * face groups, name parts, an optional face id and row order) and turns them into
 * FaceReportSearchOptions. Initialize must run before the methods that read the channel tree or
 * the face context. It stores the context, loads the groups asynchronously, reloads them whenever
 * the face database closes, builds the channel tree with this analyst's channels checked, and
 * moves the start time a day back. IsSearchReady requires at least one checked channel.
 * GetSearchOptions combines the channels and the time window into log search parameters and gets
 * the face filters from GetQueryOptions. GetQueryOptions waits for face records when it needs
 * them, writes looked-up names back into the bound properties and clears RequiredFaceId after use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Gardalor;
using Gardalor.Util;
using Gardalor.Archiving;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using FaceRecognition.Client.Common;
using FaceRecognition.Client.FaceDatabase;
using FaceRecognition.Common;
using GUISDK;
using GUISDK.Reports;
using Localization;

namespace FaceRecognition.Client.Report
{
    /// <summary>
    /// Interaction logic for FaceReportSettings.xaml
    /// </summary>
    internal partial class FaceReportSettings : UserControl
    {
        public FaceReportSettings()
        {
            InitializeComponent();

            // Created here so bindings and ClearFacesFilters have a collection before Initialize
            // fills it.
            Groups = new ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm>();
            ClearFacesFiltersCommand = new RelayCommand(ClearFacesFilters);
        }

        #region DependencyProperty

        /// <summary>
        /// Set when loading groups fails with a license exception.
        /// </summary>
        public static readonly DependencyProperty IsLicenseErrorProperty =
            DependencyProperty.Register(nameof(IsLicenseError),
                typeof(bool), typeof(FaceReportSettings), new PropertyMetadata(false));

        public bool IsLicenseError
        {
            get
            {
                return (bool)GetValue(IsLicenseErrorProperty);
            }
            set
            {
                SetValue(IsLicenseErrorProperty, value);
            }
        }

        /// <summary>
        /// The DateTime.Now default is evaluated once, when the property is registered, not per
        /// instance; InitDateTimeSelector replaces the start value, while the end keeps this
        /// default unless it is set.
        /// </summary>
        public static readonly DependencyProperty FilterDateTimeLocalStartProperty =
            DependencyProperty.Register(nameof(FilterDateTimeLocalStart),
                typeof(DateTime), typeof(FaceReportSettings), new PropertyMetadata(DateTime.Now));

        public DateTime FilterDateTimeLocalStart
        {
            get
            {
                return (DateTime)GetValue(FilterDateTimeLocalStartProperty);
            }
            set
            {
                SetValue(FilterDateTimeLocalStartProperty, value);
            }
        }

        public static readonly DependencyProperty FilterDateTimeLocalEndProperty =
            DependencyProperty.Register(nameof(FilterDateTimeLocalEnd),
                typeof(DateTime), typeof(FaceReportSettings), new PropertyMetadata(DateTime.Now));

        public DateTime FilterDateTimeLocalEnd
        {
            get
            {
                return (DateTime)GetValue(FilterDateTimeLocalEndProperty);
            }
            set
            {
                SetValue(FilterDateTimeLocalEndProperty, value);
            }
        }

        /// <summary>
        /// Passed on to the log search parameters as the row order.
        /// </summary>
        public static readonly DependencyProperty IsUseBackwardOrderProperty =
            DependencyProperty.Register(nameof(IsUseBackwardOrder),
                typeof(bool), typeof(FaceReportSettings), new PropertyMetadata(false));

        public bool IsUseBackwardOrder
        {
            get
            {
                return (bool)GetValue(IsUseBackwardOrderProperty);
            }
            set
            {
                SetValue(IsUseBackwardOrderProperty, value);
            }
        }

        public static readonly DependencyProperty ClearFacesFiltersCommandProperty =
            DependencyProperty.Register(nameof(ClearFacesFiltersCommand),
                typeof(ICommand), typeof(FaceReportSettings), new PropertyMetadata(null));

        public ICommand ClearFacesFiltersCommand
        {
            get
            {
                return (ICommand)GetValue(ClearFacesFiltersCommandProperty);
            }
            set
            {
                SetValue(ClearFacesFiltersCommandProperty, value);
            }
        }

        /// <summary>
        /// Recomputed by each GetQueryOptions call that has OnlyIdentified set, and reset by
        /// ClearFacesFilters.
        /// </summary>
        public static readonly DependencyProperty IsAnyFacesFilterAppliedProperty =
           DependencyProperty.Register(nameof(IsAnyFacesFilterApplied),
               typeof(bool), typeof(FaceReportSettings), new PropertyMetadata(false));

        public bool IsAnyFacesFilterApplied
        {
            get
            {
                return (bool)GetValue(IsAnyFacesFilterAppliedProperty);
            }
            set
            {
                SetValue(IsAnyFacesFilterAppliedProperty, value);
            }
        }

        /// <summary>
        /// When false, the search window runs from DateTime.MinValue to the current UTC time
        /// instead of the two filter times.
        /// </summary>
        public static readonly DependencyProperty IsUseTimeFilterProperty =
            DependencyProperty.Register(nameof(IsUseTimeFilter),
                typeof(bool), typeof(FaceReportSettings), new PropertyMetadata(false));

        public bool IsUseTimeFilter
        {
            get
            {
                return (bool)GetValue(IsUseTimeFilterProperty);
            }
            set
            {
                SetValue(IsUseTimeFilterProperty, value);
            }
        }

        public static readonly DependencyProperty GroupsProperty =
            DependencyProperty.Register(nameof(Groups),
                typeof(ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm>), typeof(FaceReportSettings), new PropertyMetadata(null));

        public ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm> Groups
        {
            get
            {
                return (ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm>)GetValue(GroupsProperty);
            }
            set
            {
                SetValue(GroupsProperty, value);
            }
        }

        public static readonly DependencyProperty LastNameProperty =
           DependencyProperty.Register(nameof(LastName),
               typeof(string), typeof(FaceReportSettings), new PropertyMetadata(string.Empty));

        public string LastName
        {
            get
            {
                return (string)GetValue(LastNameProperty);
            }
            set
            {
                SetValue(LastNameProperty, value);
            }
        }

        public static readonly DependencyProperty PatronymicProperty =
            DependencyProperty.Register(nameof(Patronymic),
                typeof(string), typeof(FaceReportSettings), new PropertyMetadata(string.Empty));

        public string Patronymic
        {
            get
            {
                return (string)GetValue(PatronymicProperty);
            }
            set
            {
                SetValue(PatronymicProperty, value);
            }
        }

        public static readonly DependencyProperty FirstNameProperty =
            DependencyProperty.Register(nameof(FirstName),
                typeof(string), typeof(FaceReportSettings), new PropertyMetadata(string.Empty));

        public string FirstName
        {
            get
            {
                return (string)GetValue(FirstNameProperty);
            }
            set
            {
                SetValue(FirstNameProperty, value);
            }
        }

        public static readonly DependencyProperty OnlyIdentifiedProperty =
            DependencyProperty.Register(nameof(OnlyIdentified),
                typeof(bool), typeof(FaceReportSettings), new PropertyMetadata(false));

        public bool OnlyIdentified
        {
            get
            {
                return (bool)GetValue(OnlyIdentifiedProperty);
            }
            set
            {
                // Turning the identified-only mode off clears the group and name filters first.
                // This runs only when code sets this CLR property; WPF bindings and styles write
                // the dependency property through SetValue and do not pass through this setter.
                if (value == false)
                {
                    ClearFacesFilters(null);
                }

                SetValue(OnlyIdentifiedProperty, value);
            }
        }

        /// <summary>
        /// Read once by GetQueryOptions and then reset to Guid.Empty, so the id filter lasts for a
        /// single query.
        /// </summary>
        public Guid RequiredFaceId { get; set; }

        #endregion

        private IFaceContext _faceContext;
        private CheckableChannelTreeBuilder _channelsTreeBuilder;

        /// <summary>
        /// Инициализация.
        /// </summary>
        /// <param name="faceContext">Контекст FaceRecognition.</param>
        public void Initialize(IFaceContext faceContext)
        {
            // Stored first because InitGroups and InitializeChannelTree read it.
            _faceContext = faceContext;
            // InitGroups is async void, so it returns at its first await and Groups fills in
            // later.
            InitGroups();

            // Each time the database closes, the group list is rebuilt with nothing selected.
            faceContext.DatabasePresenter.FaceDatabaseClosed += OnFaceDatabaseClosed;

            InitializeChannelTree();
            InitDateTimeSelector();
        }

        /// <summary>
        /// Готов ли отчет к созданию.
        /// </summary>
        /// <returns>Возможность создания отчета.</returns>
        public bool IsSearchReady(out ReportBuildingException exception)
        {
            if (GetCheckedChannelsList().Count > 0)
            {
                exception = null;
                return true;
            }
            exception = new ReportBuildingException(LocalizationManager.Instance.Translate("GUI.Report.MessageNoChannels"));

            return false;
        }

        /// <summary>
        /// Метод для заполнения дерева каналами из конфига.
        /// </summary>
        public void InitializeChannelTree()
        {
            ISecObjectDescription rootSecObjDesc = _faceContext.PluginToolSet.ConfigReader.RootSecObjectDescription;

            List<IChannelDescription> channelDescriptions = rootSecObjDesc.GetAllChildrenChannelDescriptions();

            List<Guid> selectedChannels = new List<Guid>();
            foreach (var channel in channelDescriptions)
            {
                // A channel is pre-checked only when this analyst's id is among its
                // AttachedAnalysts.
                if (channel.AttachedAnalysts.Contains(_faceContext.AnalystId))
                {
                    Guid id = channel.Id;
                    selectedChannels.Add(id);
                }
            }

            _channelsTreeBuilder = new CheckableChannelTreeBuilder();
            _channelsTreeBuilder.BuildChannelsTree(ChannelsTree, rootSecObjDesc, selectedChannels, false);

            // The tree is built from the configuration root and the ids are then checked
            // explicitly.
            _channelsTreeBuilder.SetCheckedChannelsByGuid(selectedChannels);
            ChannelsTree.ExpandAllTree(true);
        }


        /// <summary>
        /// Создание параметров для просмотра.
        /// </summary>
        public FaceReportSearchOptions GetSearchOptions()
        {
            // The checked channels are read before any other step; an empty tree gives a strict
            // selection with no ids.
            SelectedItemsStrict<Guid> channels = GrubChannels();

            DateTimeIntervalSelector.UpdateTime();

            SelectedItems<EventCategories> eventCategories = SelectedItems<EventCategories>.CreateNothing();
            // Only events with FaceReportArchiveProvider.EventId are requested.
            SelectedItemsStrict<Guid> eventIds = SelectedItemsStrict<Guid>.CreateStrictSelective(new List<Guid>() { FaceReportArchiveProvider.EventId });

            UnifiedLogEventsSearchParams logParams = new UnifiedLogEventsSearchParams(
                channels, eventCategories, eventIds,
                (IsUseTimeFilter) ? FilterDateTimeLocalStart.ToUniversalTime() : DateTime.MinValue,
                (IsUseTimeFilter) ? FilterDateTimeLocalEnd.ToUniversalTime() : DateTime.UtcNow,
                SelectedItems<EventInitiatorTypes>.CreateNothing(), SelectedItems<Guid>.CreateNothing(), IsUseBackwardOrder,
                0, 105, null);

            FaceReportSearchOptions p = new FaceReportSearchOptions(GetQueryOptions(), logParams);

            return p;
        }

        public RawQueryOptions GetQueryOptions()
        {
            var queryOptions = new RawQueryOptions();

            // Without identified-only mode all face filters are ignored and empty options are
            // returned; IsAnyFacesFilterApplied is left as it was.
            if (OnlyIdentified == false)
            {
                return queryOptions;
            }

            bool selectedIsAnyGroup = (Groups.Count > 0 && Groups.Any(a => a.IsSelected == true));
            bool selectedLastName = !string.IsNullOrEmpty(LastName);
            bool selectedFirstName = !string.IsNullOrEmpty(FirstName);
            bool selectedPatronymic = !string.IsNullOrEmpty(Patronymic);
            bool searchById = RequiredFaceId != Guid.Empty;

            // True if at least one group, name part or face id narrows the query.
            IsAnyFacesFilterApplied = selectedIsAnyGroup | selectedLastName | selectedFirstName | selectedPatronymic | searchById;

            List<FaceRecord> faceRecords = null;
            FaceRecord selectedFaceRecord = null;

            // Face records are fetched only when a group or id filter needs them; otherwise
            // faceRecords stays null when passed on.
            if (selectedIsAnyGroup | searchById)
            {
                // The async call is awaited via Result on a pool thread while the caller blocks on
                // Wait, so GetRecordsAsync's continuations need not resume on the blocked calling
                // thread.
                Task.Run(() =>
                {
                    try
                    {
                        faceRecords = _faceContext.RemoteProvider.GetRecordsAsync().Result;

                        // For a group-only filter the record list is all that is needed.
                        if (searchById == false)
                        {
                            return;
                        }

                        // No matching id leaves selectedFaceRecord null, and the typed names stay
                        // in use.
                        selectedFaceRecord = faceRecords.FirstOrDefault(face => face.Id == RequiredFaceId);
                    }
                    catch (FaceCommandLicenseException ex)
                    {
                        LogManager.LogException(ex, "ReportSettings-GetQueryOptions");
                        // On failure the query goes ahead with an empty record list rather than
                        // null.
                        faceRecords = new List<FaceRecord>();
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogException(ex, "ReportSettings-GetQueryOptions");
                        faceRecords = new List<FaceRecord>();
                    }
                }).Wait();
            }

            //Если ищем по ид, то заполняем поля, которые необходимы для отображения в отчете отфильтрованных данных.
            if (selectedFaceRecord != null)
            {
                // These are dependency properties, so the looked-up names also appear in the panel
                // and in the report's filter display.
                LastName = selectedFaceRecord.LastName;
                FirstName = selectedFaceRecord.FirstName;
                Patronymic = selectedFaceRecord.Patronymic;
            }

            // The Group.Group of each selected group is passed, together with the names and the
            // fetched records.
            queryOptions = QueryOptionsHelper.GetQueryOptions(Groups.Where(group => group.IsSelected).Select(group => group.Group.Group).ToList(),
                LastName, FirstName, Patronymic, faceRecords);

            // Cleared so a later query does not repeat the same id lookup.
            RequiredFaceId = Guid.Empty;

            return queryOptions;
        }

        /// <summary>
        /// Метод для получения выбранных каналов.
        /// </summary>
        /// <returns>Список выбранных каналов.</returns>
        private List<Guid> GetCheckedChannelsList()
        {
            // Only entries of type Item are taken, so container nodes of the tree are not counted
            // as channels.
            var channels = _channelsTreeBuilder.GetCheckedChannels(null);
            var idsChecked = new List<Guid>();
            foreach (var chanInfo in channels)
            {
                if (chanInfo.TreeItemType == TreeItemType.Item)
                {
                    var channelViewModel = chanInfo as CheckableChannelTreeViewModel;
                    idsChecked.Add(channelViewModel.Description.Id);
                }
            }
            return idsChecked;
        }

        /// <summary>
        /// Метод для создания параметра выбранных каналов.
        /// </summary>
        /// <returns>Параметр строго выбранных каналов.</returns>
        private SelectedItemsStrict<Guid> GrubChannels()
        {
            return SelectedItemsStrict<Guid>.CreateStrictSelective(GetCheckedChannelsList());
        }

        /// <summary>
        /// Инициализировать начало интервала времени.
        /// </summary>
        private void InitDateTimeSelector()
        {
            // Only the start is moved, to one day before now; the end keeps its registered
            // default.
            FilterDateTimeLocalStart = DateTime.Now.AddDays(-1);
        }

        /// <summary>
        /// The parameter exists to fit RelayCommand and is ignored. OnlyIdentified and
        /// RequiredFaceId are left unchanged.
        /// </summary>
        private void ClearFacesFilters(object o)
        {
            foreach (var group in Groups)
            {
                group.IsSelected = false;
            }
            Patronymic = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            IsAnyFacesFilterApplied = false;
        }

        private void OnFaceDatabaseClosed()
        {
            InitGroups();
        }

        /// <summary>
        /// Rebuilt from scratch: the list is cleared, then each remote group is added unselected
        /// with its stored int colour converted to a colour. Exceptions are caught here because an
        /// async void method has no caller that could observe them.
        /// </summary>
        private async void InitGroups()
        {
            try
            {
                Groups.Clear();
                var faceGroups = await _faceContext.RemoteProvider.GetGroupsAsync();
                foreach (var group in faceGroups)
                {
                    Groups.Add(new FaceGroupComboWithCheckBoxesVm(group, false, group.Color.GetColorFromInt()));
                }
            }
            catch (FaceCommandLicenseException ex)
            {
                // A license failure also raises IsLicenseError for the UI; other failures are only
                // logged, leaving Groups empty or partly filled.
                IsLicenseError = true;
                LogManager.LogException(ex, "ReportSettings-InitGroups");
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "ReportSettings-InitGroups");
            }
        }
    }
}
