/*
 * Backs the car catalog window. PrepareDataAsync loads records and groups from
 * ICarDatabaseRemoteProvider and wraps each record in a CarDatabaseRecordVm kept in _allRecords.
 * It exposes them through the collection's default view, whose filter reads the filter properties.
 * Editing works directly on SelectedRecord: _lastSelectedItem holds what cancel or a failed save
 * restores, and _isNewRecord decides between add and update. Editing commands are gated on
 * _canEdit, and changes are announced through CarDatabaseModified. PrepareDatabaseToEditingRecord
 * uses RecordsLoaded to open an editor once the next load finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Gardalor;
using Gardalor.GUI;
using Gardalor.GUI.Reports;
using GUISDK;
using GUISDK.Controls;
using GUISDK.Helpers;
using PlateRecognition.Client.Common;
using PlateRecognition.Client.ImportExport;
using PlateRecognition.Client.Report;
using PlateRecognition.Common;
using Localization.Strings.AutoVPRSPlugin;

namespace PlateRecognition.Client.CarDatabase
{
  internal class CarDatabaseVm : BaseViewModel, IDisposable
  {
    /// <summary>
    /// Supplies the edit permission and the interaction controller used to open reports.
    /// </summary>
    private readonly IPluginClientToolSet _pluginToolSet;
    /// <summary>
    /// The source of Records. The grid shows and edits these same instances, so the delete and save
    /// paths update it by hand.
    /// </summary>
    private readonly ObservableCollection<CarDatabaseRecordVm> _allRecords;
    /// <summary>
    /// Set when the add editor opens and cleared by CloseRecordEditor and SaveRecordAsync. It makes
    /// save call AddRecordAsync instead of UpdateRecordAsync.
    /// </summary>
    private bool _isNewRecord;
    /// <summary>
    /// When editing an existing record, this is a copy taken by OpenRecordEditor. When adding, it
    /// is whatever SelectedRecord held before the new record replaced it.
    /// </summary>
    private CarDatabaseRecordVm _lastSelectedItem;
    /// <summary>
    /// Read once in the constructor. It serves as CanExecute for the import, add, save, edit,
    /// delete and group-editor commands.
    /// </summary>
    private readonly bool _canEdit;
    private readonly ICarDatabaseRemoteProvider _carDatabaseRemoteProvider;
    private readonly CarDatabaseGroupsEditorVm _groupsEditorVm;
    /// <summary>
    /// The plate waiting for the next load to finish. OpenEditingRecordAfterRecordsLoaded clears
    /// it.
    /// </summary>
    private string _plateNumberToEdit;

    [SuppressMessage("ReSharper", "SA1600")]
    public bool IsCtrlPressed { get; set; }

    /// <summary>
    /// Raised from PrepareDataAsync's finally block, so it fires after a license failure as well as
    /// after a successful load.
    /// </summary>
    public event Action RecordsLoaded;

    public event Action CarDatabaseClosed;

    /// <summary>
    /// Raised after group updates, deletes, successful saves and every editor close.
    /// </summary>
    public event Action CarDatabaseModified;

    #region Properties

    public CarDatabaseRecordVm SelectedRecord
    {
      get => NotifyPropertyGet(() => SelectedRecord);
      set => NotifyPropertySet(() => SelectedRecord, value);
    }

    /// <summary>
    /// Delete works through every item in this list. Double-click opens the editor only when it
    /// holds exactly one item.
    /// </summary>
    public List<CarDatabaseRecordVm> SelectedRecordList
    {
      get => NotifyPropertyGet(() => SelectedRecordList);
      private set => NotifyPropertySet(() => SelectedRecordList, value);
    }

    /// <summary>
    /// Null until PrepareDataAsync first completes, which is why callers use Records?.Refresh().
    /// </summary>
    public ICollectionView Records
    {
      get => NotifyPropertyGet(() => Records);
      private set => NotifyPropertySet(() => Records, value);
    }

    public string Description
    {
      get => NotifyPropertyGet(() => Description);
      private set => NotifyPropertySet(() => Description, value);
    }

    public bool IsFilteringEnabled
    {
      get => NotifyPropertyGet(() => IsFilteringEnabled);
      set => NotifyPropertySet(() => IsFilteringEnabled, value);
    }

    public bool IsInGroupEditingMode
    {
      get => NotifyPropertyGet(() => IsInGroupEditingMode);
      set => NotifyPropertySet(() => IsInGroupEditingMode, value);
    }

    public bool IsLoadingData
    {
      get => NotifyPropertyGet(() => IsLoadingData);
      set => NotifyPropertySet(() => IsLoadingData, value);
    }

    public string LicenseFilter
    {
      get => NotifyPropertyGet(() => LicenseFilter);
      set => NotifyPropertySet(() => LicenseFilter, value);
    }

    public string CarModelFilter
    {
      get => NotifyPropertyGet(() => CarModelFilter);
      set => NotifyPropertySet(() => CarModelFilter, value);
    }

    public string CarColorFilter
    {
      get => NotifyPropertyGet(() => CarColorFilter);
      set => NotifyPropertySet(() => CarColorFilter, value);
    }

    public string FirstNameFilter
    {
      get => NotifyPropertyGet(() => FirstNameFilter);
      set => NotifyPropertySet(() => FirstNameFilter, value);
    }

    public ComboWithCheckBoxesItems<CarGroupComboWithCheckBoxesVm> GroupsFilter
    {
      get => NotifyPropertyGet(() => GroupsFilter);
      set => NotifyPropertySet(() => GroupsFilter, value);
    }

    public string SecondNameFilter
    {
      get => NotifyPropertyGet(() => SecondNameFilter);
      set => NotifyPropertySet(() => SecondNameFilter, value);
    }

    public string ThirdNameFilter
    {
      get => NotifyPropertyGet(() => ThirdNameFilter);
      set => NotifyPropertySet(() => ThirdNameFilter, value);
    }

    public bool IsInRecordEditingMode
    {
      get => NotifyPropertyGet(() => IsInRecordEditingMode);
      set => NotifyPropertySet(() => IsInRecordEditingMode, value);
    }

    public bool IsLicenseErrorDetected
    {
      get => NotifyPropertyGet(() => IsLicenseErrorDetected);
      set => NotifyPropertySet(() => IsLicenseErrorDetected, value);
    }

    public bool IsLoading
    {
      get => NotifyPropertyGet(() => IsLoading);
      set => NotifyPropertySet(() => IsLoading, value);
    }

    public CarDatabaseGroupsEditorVm GroupsEditorVm => _groupsEditorVm;

    public ICommand ExportCommand { get; }

    public ICommand ImportCommand { get; }

    public ICommand SearchCommand { get; }

    public ICommand ClearSearchFiltersCommand { get; }

    public ICommand AddNewRecordCommand { get; }

    public ICommand OpenGroupsEditorCommand { get; }

    public ICommand SaveRecordCommand { get; }

    public ICommand EditRecordCommand { get; }

    public ICommand DeleteRecordCommand { get; }

    public ICommand ExitEditModeCommand { get; }

    public ICommand OpenReportsCommand { get; }

    #endregion

    #region InterfaceMembers

    public event Action<string> ShowInfo;

    #endregion

    /// <summary>
    /// SelectedRecordList, GroupsFilter and _allRecords must exist before PrepareDataAsync, which
    /// clears and fills them. That call is not awaited, so the constructor returns before any data
    /// arrives.
    /// </summary>
    public CarDatabaseVm(ICarDatabaseRemoteProvider carDatabaseRemoteProvider, IPluginClientToolSet pluginToolSet)
    {
      SelectedRecordList = new List<CarDatabaseRecordVm>();
      _pluginToolSet = pluginToolSet;
      _carDatabaseRemoteProvider = carDatabaseRemoteProvider;
      _groupsEditorVm = new CarDatabaseGroupsEditorVm(carDatabaseRemoteProvider);
      // Group changes affect how each record shows its groups, so records are reloaded and
      // listeners are told.
      _groupsEditorVm.GroupsUpdated += () =>
        {
          ReloadRecords();
          CarDatabaseModified?.Invoke();
        };
      _groupsEditorVm.ShowErrorInfo += (string s) => { ShowInfo?.Invoke(s); };

      _canEdit = pluginToolSet.CanAccessEditingAnalystPluginsInClient;
      ExportCommand = new RelayCommand(ExportRecordsToCsvAsync);
      ImportCommand = new RelayCommand(ImportRecordsFromCsvAsync, o => _canEdit);
      SearchCommand = new RelayCommand(FilterRecords);
      ClearSearchFiltersCommand = new RelayCommand(ClearRecordsFilters);
      AddNewRecordCommand = new RelayCommand(OpenRecordEditorWithNewRecordAsync, o => _canEdit);
      SaveRecordCommand = new RelayCommand(SaveRecordAsync, o => _canEdit);
      EditRecordCommand = new RelayCommand(OpenRecordEditor, o => _canEdit);
      DeleteRecordCommand = new RelayCommand(DeleteSelectedRecordAsync, o => _canEdit);
      ExitEditModeCommand = new RelayCommand(CloseRecordEditor);
      OpenGroupsEditorCommand = new RelayCommand(OpenGroupsEditor, o => _canEdit);
      OpenReportsCommand = new RelayCommand(OpenReports);
      GroupsFilter = new ComboWithCheckBoxesItems<CarGroupComboWithCheckBoxesVm>();
      _allRecords = new ObservableCollection<CarDatabaseRecordVm>();
      PrepareDataAsync();
    }

    public void RefreshGroups()
    {
      _groupsEditorVm.LoadGroupsAsync();
    }

    /// <summary>
    /// The load is not awaited, so the filters are cleared at once against the current view. The
    /// view built after the load then filters with empty criteria.
    /// </summary>
    public void ReloadRecords()
    {
      PrepareDataAsync();
      ClearRecordsFilters(null);
    }

    /// <summary>
    /// obj may carry a plate to prefill; anything that is not a string gives an empty plate. The
    /// finally block enters editing mode and clears the loading flag even if fetching groups
    /// throws.
    /// </summary>
    public async void OpenRecordEditorWithNewRecordAsync(object obj)
    {
      IsLoadingData = true;
      _isNewRecord = true;
      string plateText = obj as string ?? string.Empty;
      try
      {
        List<CarGroup> groups = await _carDatabaseRemoteProvider.GetGroupsAsync();
        CarRecord carRecord = new CarRecord { LicensePlateNumber = plateText };
        _lastSelectedItem = SelectedRecord;
        // The new record is not added to _allRecords until SaveRecordAsync runs.
        SelectedRecord = new CarDatabaseRecordVm(carRecord, groups, false, true)
        {
          DoubleClickCommand = new RelayCommand(OnCarPlatesGridDoubleClick,
            o => _canEdit && !IsCtrlPressed)
        };
      }
      finally
      {
        IsInRecordEditingMode = true;
        Description = CarCatalog.AddRecordToCatalog;
        IsLoadingData = false;
      }
    }

    /// <summary>
    /// Must be called before the load it should follow. The handler unsubscribes itself, so it runs
    /// once.
    /// </summary>
    public void PrepareDatabaseToEditingRecord(string plateNumber)
    {
      _plateNumberToEdit = plateNumber;
      RecordsLoaded += OpenEditingRecordAfterRecordsLoaded;
    }

    /// <summary>
    /// Spaces are ignored on both sides but case is not, so "AB 123" matches "AB123". If nothing
    /// matches, SelectedRecord becomes null; if there are no records at all, the selection is left
    /// unchanged.
    /// </summary>
    public void SelectAndEditRecord(string plateText)
    {
      if (!_allRecords.Any())
      {
        return;
      }

      string trimmedPlate = plateText.Replace(" ", string.Empty);
      CarDatabaseRecordVm record = _allRecords.FirstOrDefault(r => r != null && r.LicensePlateNumber.Replace(" ", string.Empty) == trimmedPlate);
      SelectedRecord = record;
    }

    /// <summary>
    /// Only the CarDatabaseModified subscribers are dropped; the other events keep theirs.
    /// </summary>
    public void Dispose()
    {
      CarDatabaseModified = null;
    }

    /// <summary>
    /// A plate argument is stripped of spaces and passed as report settings. Without one, settings
    /// stay null. After the reports open, the catalog signals CarDatabaseClosed.
    /// </summary>
    private void OpenReports(object obj)
    {
      string licensPlateNumber = obj as string;
      IPluginReportSettings settings = null;
      if (!string.IsNullOrEmpty(licensPlateNumber))
      {
        licensPlateNumber = licensPlateNumber.Replace(" ", string.Empty);
        settings = new CarPluginReportSettings(licensPlateNumber);
      }

      Guid analitycPluginId = Guid.Parse("b102c212-4e53-3ba0-83a3-e761274bcba9");
      _pluginToolSet.InteractionController.OpenReports(analitycPluginId, settings);
      CarDatabaseClosed?.Invoke();
    }

    /// <summary>
    /// On cancel, the exporter's message is shown only if one was set. After an export, the message
    /// is always shown.
    /// </summary>
    private async void ExportRecordsToCsvAsync(object obj)
    {
      CarDatabaseExporter carDatabaseExporter = new CarDatabaseExporter(_carDatabaseRemoteProvider);
      if (!carDatabaseExporter.ShowCsvSaveFileDialogSynchronously())
      {
        if (!string.IsNullOrEmpty(carDatabaseExporter.Msg))
        {
          ShowInfo?.Invoke(carDatabaseExporter.Msg);
        }

        return;
      }

      await carDatabaseExporter.ExportAsync();
      ShowInfo?.Invoke(carDatabaseExporter.Msg);
    }

    /// <summary>
    /// IsLoading covers both the dialog and the import. After a successful import, ReloadRecords
    /// fetches the new rows and also clears the filters.
    /// </summary>
    private async void ImportRecordsFromCsvAsync(object obj)
    {
      IsLoading = true;
      CarDatabaseImporter carDatabaseImporter = new CarDatabaseImporter(_carDatabaseRemoteProvider);
      if (!carDatabaseImporter.ShowCsvFileImportDialogSynchronously())
      {
        if (!string.IsNullOrEmpty(carDatabaseImporter.Msg))
        {
          ShowInfo?.Invoke(carDatabaseImporter.Msg);
        }

        IsLoading = false;
        return;
      }

      await carDatabaseImporter.ImportAsync();
      ShowInfo?.Invoke(carDatabaseImporter.Msg);

      IsLoading = false;
      ReloadRecords();
    }

    /// <summary>
    /// IsFilteringEnabled is true as soon as any text filter has a value or any group is ticked.
    /// Refresh then runs the predicate overload for every record.
    /// </summary>
    private void FilterRecords(object obj)
    {
      bool isFilteringEnabled =
        !(string.IsNullOrEmpty(LicenseFilter) &&
          string.IsNullOrEmpty(CarModelFilter) &&
          string.IsNullOrEmpty(CarColorFilter) &&
          string.IsNullOrEmpty(FirstNameFilter) &&
          string.IsNullOrEmpty(SecondNameFilter) &&
          string.IsNullOrEmpty(ThirdNameFilter) &&
          GroupsFilter.All(a => !a.IsSelected));
      IsFilteringEnabled = isFilteringEnabled;
      Records?.Refresh();
    }

    /// <summary>
    /// Resets every text filter and group tick box so that the predicate passes all records.
    /// </summary>
    private void ClearRecordsFilters(object obj)
    {
      LicenseFilter = string.Empty;
      CarModelFilter = string.Empty;
      CarColorFilter = string.Empty;
      FirstNameFilter = string.Empty;
      SecondNameFilter = string.Empty;
      ThirdNameFilter = string.Empty;
      IsFilteringEnabled = false;
      foreach (CarGroupComboWithCheckBoxesVm item in GroupsFilter)
      {
        item.IsSelected = false;
      }

      Records?.Refresh();
    }

    /// <summary>
    /// Every record VM receives the same freshly fetched group list to resolve its memberships.
    /// Both collections are cleared only after both fetches succeed.
    /// </summary>
    private async void PrepareDataAsync()
    {
      IsLoadingData = true;
      try
      {
        List<CarRecord> records = await _carDatabaseRemoteProvider.GetRecordsAsync();
        List<CarGroup> groups = await _carDatabaseRemoteProvider.GetGroupsAsync();
        _allRecords.Clear();
        GroupsFilter.Clear();
        foreach (CarDatabaseRecordVm carDatabaseRecordVm in records
         .Select(carRecord => new CarDatabaseRecordVm(carRecord, groups, false, true)
         {
           DoubleClickCommand = new RelayCommand(OnCarPlatesGridDoubleClick,
              o => _canEdit && !IsCtrlPressed)
         }))
        {
          _allRecords.Add(carDatabaseRecordVm);
        }

        foreach (CarGroup carGroup in groups)
        {
          GroupsFilter.Add(new CarGroupComboWithCheckBoxesVm(carGroup, false, BrushColorIntConverterHelper.GetColorFromInt(carGroup.Color)));
        }

        // GetDefaultView returns the same view for the same collection object. Reassigning Filter
        // on each load keeps the predicate attached.
        Records = CollectionViewSource.GetDefaultView(_allRecords);
        Records.Filter = vi => FilterRecords((CarDatabaseRecordVm)vi);
      }
      catch (CarCommandLicenseException e)
      {
        PlateRecognitionCommon.Logger.LogException(e, nameof(CarDatabaseVm));
        IsLicenseErrorDetected = true;
      }
      finally
      {
        RecordsLoaded?.Invoke();
        IsLoadingData = false;
      }
    }

    private void OpenEditingRecordAfterRecordsLoaded()
    {
      // Unsubscribing first stops later reloads from reopening the editor.
      RecordsLoaded -= OpenEditingRecordAfterRecordsLoaded;
      SelectAndEditRecord(_plateNumberToEdit);
      OpenRecordEditor(null);
      _plateNumberToEdit = string.Empty;
    }

    /// <summary>
    /// Every criterion passes when its filter is empty and otherwise uses a case-insensitive
    /// substring test; all criteria must pass. Spaces are removed from the plate filter only, so
    /// the filter "ab 12" becomes "ab12" and matches the plate "AB123". Groups are OR-ed: a record
    /// passes if it belongs to any ticked group, and no tick means no group restriction.
    /// </summary>
    private bool FilterRecords(CarDatabaseRecordVm vi)
    {
      bool flicens = string.IsNullOrEmpty(LicenseFilter) || vi.LicensePlateNumber.ToLower().Contains(PlateNumberHelper.RemoveSpaces(LicenseFilter.ToLower()));
      bool fModelCar = string.IsNullOrEmpty(CarModelFilter) || vi.CarModel.ToLower().Contains(CarModelFilter.ToLower());
      bool fFirstName = string.IsNullOrEmpty(FirstNameFilter) || vi.CarOwnerFirstName.ToLower().Contains(FirstNameFilter.ToLower());
      bool fSecondName = string.IsNullOrEmpty(SecondNameFilter) || vi.CarOwnerSecondName.ToLower().Contains(SecondNameFilter.ToLower());
      bool fThirdName = string.IsNullOrEmpty(ThirdNameFilter) || vi.CarOwnerThirdName.ToLower().Contains(ThirdNameFilter.ToLower());
      bool fColor = string.IsNullOrEmpty(CarColorFilter) || vi.CarColor.ToLower().Contains(CarColorFilter.ToLower());
      List<Guid> selectedGroupsIds = GroupsFilter.Where(a => a.IsSelected == true).Select(a => a.GroupVm.Id).ToList();
      bool fGroups = selectedGroupsIds.Count == 0 || vi.GetRecord().Groups.Any(carGroup => selectedGroupsIds.Contains(carGroup.Id));
      return flicens && fModelCar && fFirstName && fSecondName && fThirdName && fColor && fGroups;
    }

    private void OpenGroupsEditor(object sender)
    {
      IsInGroupEditingMode = true;
    }

    /// <summary>
    /// A single selection names the plate of SelectedRecord in the prompt, while several selections
    /// give their count. Nothing happens unless the user confirms.
    /// </summary>
    private async void DeleteSelectedRecordAsync(object obj)
    {
      string message = "";
      if (SelectedRecordList.Count == 0)
      {
        return;
      }

      if (SelectedRecordList.Count == 1)
      {
        message = string.Format(CarCatalog.SureRemoveCatalog, SelectedRecord.LicensePlateNumber);
      }
      else if (SelectedRecordList.Count > 1)
      {
        message = string.Format(CarCatalog.SureRemoveCatalogAll, SelectedRecordList.Count);
      }

      if (!McMessageBox.ConfirmDlg(AncestorHelper.FindActiveWindow(), message))
      {
        return;
      }

      IsLoadingData = true;
      try
      {
        // Each deleted item is taken out of _allRecords and the selection list, so the loop ends.
        while (SelectedRecordList.Count > 0)
        {
          // Each record is removed on the server before it leaves the grid and the selection. If a
          // call throws, the records already removed stay gone, the rest stay selected, and
          // CarDatabaseModified is not raised.
          CarDatabaseRecordVm recordVm = SelectedRecordList.First();
          CarRecord carRecord = recordVm.GetRecord();
          await _carDatabaseRemoteProvider.RemoveRecordAsync(carRecord);
          _allRecords.Remove(recordVm);
          SelectedRecordList.Remove(recordVm);
        }

        CarDatabaseModified?.Invoke();
      }
      finally
      {
        IsLoadingData = false;
      }
    }

    private void OnCarPlatesGridDoubleClick(object obj)
    {
      // Per-record CanExecute also requires _canEdit and that Ctrl is not held.
      if (SelectedRecordList.Count == 1)
      {
        OpenRecordEditor(obj);
      }
    }

    private void OpenRecordEditor(object obj)
    {
      if (SelectedRecord == null)
      {
        return;
      }

      // A copy is taken because edits change the grid row itself; CloseRecordEditor and a failed
      // save copy it back.
      _lastSelectedItem = SelectedRecord.GetCopy();
      Description = CarCatalog.CardEditing;
      IsInRecordEditingMode = true;
    }

    /// <summary>
    /// Cancel restores SelectedRecord in place from the snapshot, then resets edit state.
    /// CarDatabaseModified is raised even though nothing was saved.
    /// </summary>
    private void CloseRecordEditor(object obj)
    {
      if (_lastSelectedItem != null)
      {
        SelectedRecord.FillItemFromAnother(_lastSelectedItem);
      }

      _isNewRecord = false;
      _lastSelectedItem = null;
      IsInRecordEditingMode = false;
      CarDatabaseModified?.Invoke();
    }

    private async void SaveRecordAsync(object obj)
    {
      // Plates are compared exactly, including spaces and case, and only against records with a
      // different Id. So "AB123" and "AB 123" are not treated as duplicates.
      if (_allRecords.Any(a => a.LicensePlateNumber == SelectedRecord.LicensePlateNumber && a.Id != SelectedRecord.Id))
      {
        ShowInfo?.Invoke(CarCatalog.ErorrTheSamePlate);
        return;
      }

      IsLoadingData = true;
      // Groups chosen in the editor are written into the record before GetRecord builds what is
      // sent.
      SelectedRecord.UpdateGroupsInRecord();
      if (_isNewRecord)
      {
        // Added before the server call so the row appears at once. The catch block removes it if
        // the add fails.
        _allRecords.Add(SelectedRecord);
      }

      CarRecord carRecord = SelectedRecord.GetRecord();
      try
      {
        if (_isNewRecord)
        {
          await _carDatabaseRemoteProvider.AddRecordAsync(carRecord);
        }
        else
        {
          await _carDatabaseRemoteProvider.UpdateRecordAsync(carRecord);
        }

        CarDatabaseModified?.Invoke();
      }
      catch (Exception e)
      {
        PlateRecognitionCommon.Logger.LogException(e, nameof(SaveRecordAsync));
        // A failed save is reported; an update reverts the grid row to its saved values.
        ShowInfo?.Invoke(e.Message);
        if (_isNewRecord)
        {
          _allRecords.Remove(SelectedRecord);
        }
        else if (_lastSelectedItem != null)
        {
          SelectedRecord.FillItemFromAnother(_lastSelectedItem);
        }
      }
      finally
      {
        // Whether the save succeeded or failed, a new record is deselected, the edit state is
        // reset and the editor closes.
        if (_isNewRecord)
        {
          SelectedRecord = null;
        }

        _isNewRecord = false;
        _lastSelectedItem = null;
        IsInRecordEditingMode = false;
        IsLoadingData = false;
      }
    }
  }
}
