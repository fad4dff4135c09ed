/*
 * View model behind the car report filter panel: date range, time filter toggle, sort order, plate
 * text, owner last name, car groups and travel directions. Initialize must run before anything
 * that uses the car context. It stores the context, loads the groups and reloads them whenever the
 * car database closes. GetQueryOptions turns the current filters into RawQueryOptions comparisons
 * and records whether any car filter is active. Plate-text and direction filters map straight onto
 * event fields. Group and last-name filters are resolved against the car catalogue into a list of
 * exact plate numbers. Clearing the filters raises ShouldStartBuildReport so the owning report
 * rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Gardalor.Archiving;
using Gardalor.GUI;
using GUISDK;
using GUISDK.Helpers;
using Localization;
using PlateRecognition.Client.CarDatabase;
using PlateRecognition.Client.Common;
using System.Threading.Tasks;
using PlateRecognition.Common;

namespace PlateRecognition.Client.Report
{
    class CarReportSettingsVm : BaseViewModel
    {
        /// <summary>
        /// Null until Initialize runs; InitGroups and the group and last-name branches of
        /// GetQueryOptions depend on it.
        /// </summary>
        private ICarContext _carContext;

        public bool IsLicenseError
        {
            get { return NotifyPropertyGet(() => IsLicenseError); }
            set { NotifyPropertySet(() => IsLicenseError, value); }
        }

        public ComboWithCheckBoxesItems<CarDirectionComboWithCheckBoxesVm> FilterDirections
        {
            get { return NotifyPropertyGet(() => FilterDirections); }
            set { NotifyPropertySet(() => FilterDirections, value); }
        }

        public ComboWithCheckBoxesItems<CarGroupComboWithCheckBoxesVm> FilterGroups
        {
            get { return NotifyPropertyGet(() => FilterGroups); }
            set { NotifyPropertySet(() => FilterGroups, value); }
        }

        public DateTime FilterDateTimeLocalStart
        {
            get { return NotifyPropertyGet(() => FilterDateTimeLocalStart); }
            set { NotifyPropertySet(() => FilterDateTimeLocalStart, value); }
        }

        public DateTime FilterDateTimeLocalEnd
        {
            get { return NotifyPropertyGet(() => FilterDateTimeLocalEnd); }
            set { NotifyPropertySet(() => FilterDateTimeLocalEnd, value); }
        }

        public bool FilterIsUseBackwardOrder
        {
            get { return NotifyPropertyGet(() => FilterIsUseBackwardOrder); }
            set { NotifyPropertySet(() => FilterIsUseBackwardOrder, value); }
        }

        public string FilterPlateString
        {
            get { return NotifyPropertyGet(() => FilterPlateString); }
            set { NotifyPropertySet(() => FilterPlateString, value); }
        }

        public string FilterLastName
        {
            get { return NotifyPropertyGet(() => FilterLastName); }
            set { NotifyPropertySet(() => FilterLastName, value); }
        }

        public ICommand ClearCarFiltersCommand
        {
            get { return NotifyPropertyGet(() => ClearCarFiltersCommand); }
            set { NotifyPropertySet(() => ClearCarFiltersCommand, value); }
        }

        /// <summary>
        /// Written by GetQueryOptions; the date and time filter do not count toward it.
        /// </summary>
        public bool IsAnyCarFilterApplied
        {
            get { return NotifyPropertyGet(() => IsAnyCarFilterApplied); }
            set { NotifyPropertySet(() => IsAnyCarFilterApplied, value); }
        }

        public bool IsUseTimeFilter
        {
            get { return NotifyPropertyGet(() => IsUseTimeFilter); }
            set { NotifyPropertySet(() => IsUseTimeFilter, value); }
        }

        public event Action ShouldStartBuildReport;

        public CarReportSettingsVm()
        {
            FilterGroups = new ComboWithCheckBoxesItems<CarGroupComboWithCheckBoxesVm>();
            // Three direction choices with values 0, -1 and 1, all initially unselected.
            FilterDirections = new ComboWithCheckBoxesItems<CarDirectionComboWithCheckBoxesVm>
            {
                new CarDirectionComboWithCheckBoxesVm(0),
                new CarDirectionComboWithCheckBoxesVm(-1),
                new CarDirectionComboWithCheckBoxesVm(1)
            };
            // ClearAutoVprsFilters ignores the command parameter.
            ClearCarFiltersCommand = new RelayCommand(ClearAutoVprsFilters);
        }

        public async Task<RawQueryOptions> GetQueryOptions()
        {
            var queryOptions = new RawQueryOptions();


            // The group filter counts only when at least one loaded group is checked.
            bool searchCarByGroup = FilterGroups.Count > 0 && FilterGroups.Any(((a) => (a).IsSelected == true)); 
            bool searchCarByPlateString = !string.IsNullOrEmpty(FilterPlateString);
            bool searchCarByPlateLastName = !string.IsNullOrEmpty(FilterLastName);
            var searchByDirection = FilterDirections.Any((a) => a.IsSelected);

            var isAnyCarFilterApplied = searchCarByGroup
                                        || searchCarByPlateString
                                        || searchByDirection
                                        || searchCarByPlateLastName;

            IsAnyCarFilterApplied = isAnyCarFilterApplied;

            // Each checked direction adds one ClassId field with an Equal comparison, so the
            // field, comparison and value lists stay the same length. Example: directions -1 and 1
            // checked gives two ClassId Equal entries with values -1 and 1.
            if (searchByDirection)
            {
                var values = new List<object>();
                foreach (var checkBox in FilterDirections)
                {
                    if (checkBox.IsSelected)
                    {
                        values.Add(checkBox.Direction);
                    }
                }

                var fields = new List<int>();
                var comparisonTypes = new List<ArchiveDbDataComparisonTypes>();
                foreach (var checkBox in FilterDirections)
                {
                    if (checkBox.IsSelected)
                    {
                        fields.Add((int)UnifiedEventFieldTypes.ClassId);
                        comparisonTypes.Add(ArchiveDbDataComparisonTypes.Equal);
                    }
                }

                queryOptions.AddComparison(fields, comparisonTypes, values);
            }

            // Spaces are removed and the text is wrapped in % wildcards, so a Like comparison
            // matches plates that contain it anywhere.
            if (searchCarByPlateString)
            {
                var numberText = PlateNumberHelper.RemoveSpaces(FilterPlateString);
                queryOptions.AddComparison((int)UnifiedEventFieldTypes.Number, ArchiveDbDataComparisonTypes.Like, $"%{numberText}%");
            }

            // Groups and owner names are not event fields, so matching cars are looked up in the
            // catalogue and turned into exact plate-number comparisons.
            if (searchCarByGroup || searchCarByPlateLastName)
            {
                List<CarRecord> carRecords;
                try
                {
                    carRecords = await _carContext.RemoteProvider.GetRecordsAsync();
                }
                catch (CarCommandLicenseException exp)
                {
                    PlateRecognitionCommon.Logger.LogException(exp, "ReportSettings-" + nameof(searchCarByGroup));
                    carRecords = new List<CarRecord>();
                }
                catch (Exception e)
                {
                    PlateRecognitionCommon.Logger.LogException(e, "ReportSettings-" + nameof(searchCarByGroup));
                    carRecords = new List<CarRecord>();
                }

                var values = new List<object>();

                // A car qualifies if it matches either active filter, so group and last name are
                // combined with OR.
                foreach (var carCatalogRecord in carRecords)
                {
                    bool filterByGroup = searchCarByGroup && FilterByGroup(carCatalogRecord.Groups);
                    bool filterByLastName = searchCarByPlateLastName && FilterByLastName(carCatalogRecord.CarOwnerSecondName);

                    if (filterByLastName || filterByGroup)
                    {
                        // Plate numbers are compared without whitespace and added only once, even
                        // if several records share a plate.
                        if (!values.Contains(carCatalogRecord.GetLicensePlateNumberWithOutWhitespace()))
                        {
                            values.Add(carCatalogRecord.GetLicensePlateNumberWithOutWhitespace());
                        }
                    }
                }

                var fields = new List<int>();
                var comparisonTypes = new List<ArchiveDbDataComparisonTypes>();

                // One Number Equal entry per collected plate keeps the three lists parallel.
                for (int i = 0; i < values.Count; i++)
                {
                    fields.Add((int)UnifiedEventFieldTypes.Number);
                    comparisonTypes.Add(ArchiveDbDataComparisonTypes.Equal);
                }

                if(values.Count == 0) // машин с запрошенными параметрами не найдено
                {
                    fields.Add((int)UnifiedEventFieldTypes.Number);
                    comparisonTypes.Add(ArchiveDbDataComparisonTypes.Equal);
                    // With no matching cars, a single "-1" Number comparison is added instead of
                    // an empty list.
                    values.Add("-1");
                }

                queryOptions.AddComparison(fields, comparisonTypes, values);
            }

            return queryOptions;
        }

        /// <summary>
        /// The context is stored before InitGroups, which reads it.
        /// </summary>
        public void Initialize(ICarContext carContext)
        {
            _carContext = carContext;

            InitGroups();
            // Reloads the group list whenever the car database closes.
            carContext.DatabasePresenter.CarDatabaseClosed += OnCarDatabaseClosed;
            
            InitDateTimeSelector();
        }

        /// <summary>
        /// The default range is the last 24 hours in local time.
        /// </summary>
        private void InitDateTimeSelector()
        {
            FilterDateTimeLocalEnd = DateTime.Now;
            FilterDateTimeLocalStart = DateTime.Now.AddDays(-1);
        }

        /// <summary>
        /// Resets the plate, last-name, group and direction filters, but leaves the dates, time
        /// toggle and sort order untouched, then asks for a rebuild.
        /// </summary>
        void ClearAutoVprsFilters(object o)
        {
            FilterPlateString = string.Empty;
            FilterLastName = string.Empty;

            foreach (var ch in FilterGroups)
            {
                ch.IsSelected = false;
            }

            foreach (var ch in FilterDirections)
            {
                ch.IsSelected = false;
            }

            ShouldStartBuildReport?.Invoke();
        }

        /// <summary>
        /// Returns true when any of the car's groups has a checked entry with the same Id; a car
        /// with no groups never matches.
        /// </summary>
        private bool FilterByGroup(List<CarGroup> groups)
        {
            foreach (var carGroup in groups)
            {
                foreach (var comboWithCheckBoxesItem in FilterGroups)
                {
                    if (comboWithCheckBoxesItem.GroupVm.Id == carGroup.Id && comboWithCheckBoxesItem.IsSelected)
                        return true;
                }
            }

            return false;
        }
     
        /// <summary>
        /// Case-insensitive substring match using ToLower on both sides; a car with a null or empty
        /// owner last name never matches.
        /// </summary>
        private bool FilterByLastName(string carLastName)
        {
            if (!string.IsNullOrEmpty(carLastName) && carLastName.ToLower().Contains(FilterLastName.ToLower()))
                return true;

            return false;
        }

        private void OnCarDatabaseClosed()
        {
            InitGroups();
        }


        /// <summary>
        /// async void: the list is cleared at once and refilled when the groups arrive, so readers
        /// in between may see an empty or partial list.
        /// </summary>
        private async void InitGroups()
        {
            try
            {
                FilterGroups.Clear();

                var groups = await _carContext.RemoteProvider.GetGroupsAsync();
                foreach (var group in groups)
                {
                    // Each group starts unchecked, with its brush built from the stored integer
                    // color.
                    FilterGroups.Add(new CarGroupComboWithCheckBoxesVm(group, false, Common.BrushColorIntConverterHelper.GetColorFromInt(group.Color)));
                }
            }
            catch (CarCommandLicenseException exp)
            {
                // A license failure sets IsLicenseError; other failures are only logged, and the
                // group list stays empty.
                IsLicenseError = true;

                PlateRecognitionCommon.Logger.LogException(exp, "ReportSettings-" + nameof(InitGroups));
            }
            catch (Exception e)
            {
                PlateRecognitionCommon.Logger.LogException(e, "ReportSettings-" + nameof(InitGroups));
            }
        }
    }
}
