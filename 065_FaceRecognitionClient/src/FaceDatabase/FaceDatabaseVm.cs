/*
 * A view model for a face database screen that loads records and groups from a remote provider,
 * wraps them in record view models and exposes them through a filtered collection view. It also
 * switches the screen between record editing, group editing and a record-finding mode used to
 * attach a detected face photo to an existing record. Deferred actions are registered as one-shot
 * RecordsLoaded handlers that unsubscribe themselves. PrepareDataAsync raises that event in its
 * finally block, so these handlers run after every load attempt. Editing keeps a snapshot in
 * _lastSelectedRecord so cancelling can restore it. _isNewRecord decides whether saving adds or
 * updates a record.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Gardalor;
using Gardalor.GUI;
using Gardalor.GUI.Reports;
using FaceRecognition.Client.Common;
using FaceRecognition.Client.Report;
using FaceRecognition.Commands;
using FaceRecognition.Common;
using FaceRecognition.Events;
using GUISDK;
using GUISDK.Controls;
using GUISDK.Helpers;
using Localization.Strings;

namespace FaceRecognition.Client.FaceDatabase
{
	internal class FaceDatabaseVm : BaseViewModel, IDisposable
	{
		/// <summary>
		/// Backing list for the Records view. Loads replace its contents but keep the same
		/// instance, so the view built from it stays attached.
		/// </summary>
		private readonly ObservableCollection<FaceDatabaseRecordVm> _allRecords;
		/// <summary>
		/// Holds the state to restore on cancel. OpenRecordEditor stores a copy of the selection
		/// here. OpenRecordEditorWithNewRecordAsync stores the previously selected object itself.
		/// </summary>
		private FaceDatabaseRecordVm _lastSelectedRecord;
		/// <summary>
		/// Read once from the tool set in the constructor and never changed. It is the can-execute
		/// condition of every editing command.
		/// </summary>
		private readonly bool _canEdit;
		/// <summary>
		/// Set when the new-record form opens, read by SaveRecordAsync to choose add or update, and
		/// cleared on close or on a successful save.
		/// </summary>
		private bool _isNewRecord;
		private readonly IFaceDatabaseRemoteProvider _faceDatabaseRemoteProvider;
		private readonly IPluginClientToolSet _pluginToolSet;
		private readonly FaceDatabaseGroupEditorVm _groupEditorVm;
		private readonly Guid _faceAnalystId;
		/// <summary>
		/// Guid.Empty means no record is waiting to be opened after the next load.
		/// </summary>
		private Guid _recordIdToEdit;
		/// <summary>
		/// Photo and face event held until records finish loading, then moved into FacePhotoToAdd
		/// and EventToAddForm.
		/// </summary>
		private BitmapFrame _frameToAdding;
		private FaceDetectedNotifyEvent _eventToAdding;

		public bool IsLicenseErrorDetected
		{
			get { return NotifyPropertyGet(() => IsLicenseErrorDetected); }
			set { NotifyPropertySet(() => IsLicenseErrorDetected, value); }
		}

		public FaceDatabaseRecordVm SelectedRecord
		{
			get { return NotifyPropertyGet(() => SelectedRecord); }
			set { NotifyPropertySet(() => SelectedRecord, value); }
		}

		public ICollectionView Records
		{
			get { return NotifyPropertyGet(() => Records); }
			private set { NotifyPropertySet(() => Records, value); }
		}

		public string Description
		{
			get { return NotifyPropertyGet(() => Description); }
			private set { NotifyPropertySet(() => Description, value); }
		}

		public bool IsInGroupEditingMode
		{
			get { return NotifyPropertyGet(() => IsInGroupEditingMode); }
			set { NotifyPropertySet(() => IsInGroupEditingMode, value); }
		}

		public bool IsInRecordEditingMode
		{
			get { return NotifyPropertyGet(() => IsInRecordEditingMode); }
			set { NotifyPropertySet(() => IsInRecordEditingMode, value); }
		}

		public bool IsInFilteringRecordsMode
		{
			get { return NotifyPropertyGet(() => IsInFilteringRecordsMode); }
			set { NotifyPropertySet(() => IsInFilteringRecordsMode, value); }
		}

		public bool IsFilteringEnabled
		{
			get { return NotifyPropertyGet(() => IsFilteringEnabled); }
			set { NotifyPropertySet(() => IsFilteringEnabled, value); }
		}

		public string FirstNameFilter
		{
			get { return NotifyPropertyGet(() => FirstNameFilter); }
			set { NotifyPropertySet(() => FirstNameFilter, value); }
		}

		public string SecondNameFilter
		{
			get { return NotifyPropertyGet(() => SecondNameFilter); }
			set { NotifyPropertySet(() => SecondNameFilter, value); }
		}

		public string ThirdNameFilter
		{
			get { return NotifyPropertyGet(() => ThirdNameFilter); }
			set { NotifyPropertySet(() => ThirdNameFilter, value); }
		}

		public ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm> GroupsFilter
		{
			get { return NotifyPropertyGet(() => GroupsFilter); }
			set { NotifyPropertySet(() => GroupsFilter, value); }
		}

		public BitmapFrame FacePhotoToAdd
		{
			get { return NotifyPropertyGet(() => FacePhotoToAdd); }
			set { NotifyPropertySet(() => FacePhotoToAdd, value); }
		}

		public FaceDetectedNotifyEvent EventToAddForm
		{
			get { return NotifyPropertyGet(() => EventToAddForm); }
			set { NotifyPropertySet(() => EventToAddForm, value); }
		}

		public bool IsLoadingData
		{
			get { return NotifyPropertyGet(() => IsLoadingData); }
			set { NotifyPropertySet(() => IsLoadingData, value); }
		}

		public ICommand FilterRecordsCommand { get; }

		public ICommand ClearRecordsFiltersCommand { get; }

		public ICommand AddNewRecordCommand { get; }

		public ICommand OpenGroupsEditorCommand { get; }

		public FaceDatabaseGroupEditorVm GroupEditorVm => _groupEditorVm;

		public ICommand SaveRecordCommand { get; }

		public ICommand OpenRecordEditorCommand { get; }

		public ICommand DeleteRecordCommand { get; }

		public ICommand CloseRecordEditorCommand { get; }
		public ICommand BuildReportForSelectedRecordCommand { get; }

		public ICommand SelectRecordForUpdateCommand { get; }

		/// <summary>
		/// Загрузились записи из БД
		/// </summary>
		public event Action RecordsLoaded;

		/// <summary>
		/// Произошли изменения
		/// </summary>
		public event Action FaceDatabaseModified;

		/// <summary>
		/// Закрылась БД
		/// </summary>
		public event Action FaceDatabaseClosed;

		/// <summary>
		/// Требуется показать сообщение об ошибке
		/// </summary>
		public event Action<string> ShowErrorInfo;

		public FaceDatabaseVm(IFaceDatabaseRemoteProvider faceDatabaseRemoteFaceDatabaseRemoteProvider,
			IPluginClientToolSet pluginToolSet, Guid faceAnalystId)
		{
			_pluginToolSet = pluginToolSet;
			_faceAnalystId = faceAnalystId;
			_faceDatabaseRemoteProvider = faceDatabaseRemoteFaceDatabaseRemoteProvider;
			_groupEditorVm = new FaceDatabaseGroupEditorVm(faceDatabaseRemoteFaceDatabaseRemoteProvider);
			// A group change reloads records and raises FaceDatabaseModified here. ReloadRecords
			// raises it too, so subscribers receive it twice per group update.
			_groupEditorVm.GroupsUpdated += () =>
			{
				ReloadRecords();
				FaceDatabaseModified?.Invoke();
			};
			_groupEditorVm.ShowErrorInfo += s => ShowErrorInfo?.Invoke(s);
			// The header text depends only on whether the analyst id matches the Cognitec analyst
			// id.
			Description = _faceAnalystId == FaceUtils.CognitecAnalystId
				? FaceRecognitionPlugin.Catalog.DataBaseCognitec
				: FaceRecognitionPlugin.Catalog.DataBase;
			_canEdit = pluginToolSet.CanAccessEditingAnalystPluginsInClient;

			FilterRecordsCommand = new RelayCommand(FilterRecords);
			ClearRecordsFiltersCommand = new RelayCommand(ClearRecordsFilters);
			// Add, save, open-editor, delete and group-editor commands are enabled only when
			// _canEdit is true. The filter, close, report and select-for-update commands are
			// always enabled.
			AddNewRecordCommand = new RelayCommand(AddNewRecord, o => _canEdit);
			SaveRecordCommand = new RelayCommand(SaveRecordAsync, o => _canEdit);
			OpenRecordEditorCommand = new RelayCommand(OpenRecordEditor, o => _canEdit);
			DeleteRecordCommand = new RelayCommand(DeleteSelectedRecordAsync, o => _canEdit);
			CloseRecordEditorCommand = new RelayCommand(CloseRecordEditor);
			OpenGroupsEditorCommand = new RelayCommand(OpenGroupsEditor, o => _canEdit);
			BuildReportForSelectedRecordCommand = new RelayCommand(BuildReportForSelectedRecord);
			SelectRecordForUpdateCommand = new RelayCommand(SelectRecordForUpdate);

			_allRecords = new ObservableCollection<FaceDatabaseRecordVm>();
			GroupsFilter = new ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm>();
			// The load is started without awaiting, so the constructor returns before data
			// arrives. Records is assigned only when a load succeeds.
			PrepareDataAsync();
		}

		/// <summary>
		/// Перезагрузить записи
		/// </summary>
		public void ReloadRecords()
		{
			// The reload is not awaited. The notification and the filter reset below run against
			// the current view before the new data arrives.
			PrepareDataAsync();
			FaceDatabaseModified?.Invoke();
			ClearRecordsFilters(null);
		}

		/// <summary>
		/// Устанавливает фото для добавления в выбранную запись
		/// и включает режим поиска записи
		/// </summary>		
		private void SetPhotoForAddingForSelectedRecord()
		{
			// Unsubscribing first makes the handler run once per registration, even when it
			// returns early below.
			RecordsLoaded -= SetPhotoForAddingForSelectedRecord;
			if (_frameToAdding == null) return;
			FacePhotoToAdd = _frameToAdding;
			EventToAddForm = _eventToAdding;
			// Entering filtering mode lets the user pick the target record. SelectRecordForUpdate
			// then attaches the photo.
			IsInFilteringRecordsMode = true;
			_frameToAdding = null;
			_eventToAdding = null;
		}

		/// <summary>
		/// Запоминает изображение для добавления в запись
		/// Оно будет применено после загрузки записей из БД
		/// </summary>
		/// <param name="frame">Изображение</param>
		/// <param name="faceEvent">Событие обнаружения лица для добавления фото в запись. Может быть null</param>
		public void PreparePhotoForAddingForSelectedRecord(BitmapFrame frame, FaceDetectedNotifyEvent faceEvent)
		{
			_frameToAdding = frame;
			_eventToAdding = faceEvent;
			// If this is called twice before a load, the handler is subscribed twice. The first
			// run moves the photo and nulls the fields, and the second run returns at the null
			// check.
			RecordsLoaded += SetPhotoForAddingForSelectedRecord;
		}

		public void PrepareDatabaseToEditingRecord(Guid recordId)
		{
			_recordIdToEdit = recordId;
			// The handler fires only on a later load, either the constructor's load or
			// ReloadRecords. If loading has already finished, it waits for the next reload.
			RecordsLoaded += SelectAndEditRecord;
		}

		private void SelectAndEditRecord()
		{
			RecordsLoaded -= SelectAndEditRecord;
			if (_recordIdToEdit == Guid.Empty) return;
			if (!_allRecords.Any()) return;
			// If no record has this id, record is null. OpenRecordEditor then returns at its null
			// check, so the editor stays closed.
			FaceDatabaseRecordVm record = _allRecords.FirstOrDefault(a => a != null && a.Id == _recordIdToEdit);
			SelectedRecord = record;
			OpenRecordEditor(null);

			_recordIdToEdit = Guid.Empty;
		}

		/// <summary>
		/// Открытие формы создания новой пользовательской записи.
		/// </summary>
		/// <param name="faceId">Уникальный идентификатор лица</param>
		/// <param name="frame">Контейнер с изображением записи</param>
		/// <param name="faceEvent">Событие, на основе которой данные будут создаваться</param>
		public async void OpenRecordEditorWithNewRecordAsync(Guid faceId, BitmapFrame frame, FaceDetectedNotifyEvent faceEvent)
		{
			IsLoadingData = true;
			_isNewRecord = true;
			try
			{
				var allFacesGroup = await _faceDatabaseRemoteProvider.GetGroupsAsync();
				// An empty faceId, as passed by AddNewRecord, gets a fresh Guid.
				var faceRecord = new FaceRecord { Id = faceId == Guid.Empty ? Guid.NewGuid() : faceId };
				_lastSelectedRecord = SelectedRecord;
				// The new record view model is not put into _allRecords here. SaveRecordAsync adds
				// it only after a successful add.
				SelectedRecord = new FaceDatabaseRecordVm(_faceDatabaseRemoteProvider, faceRecord, allFacesGroup)
				{
					DoubleClickCommand = new RelayCommand(OpenRecordEditor, o => _canEdit)
				};
				if (frame != null)
				{
					SelectedRecord.AddFacePhotoFromFrame(frame, faceEvent);
				}
			}
			catch (FaceCommandLicenseException ex)
			{
				LogManager.LogException(ex, "FaceDatabaseVm");
				// Количество лицензий в данный момент исчерпано
				IsLicenseErrorDetected = true;
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, "FaceDatabaseVm");
			}
			finally
			{
				// Editing mode and the adding caption are set in every case, including after a
				// caught exception.
				IsInRecordEditingMode = true;
				Description = FaceRecognitionPlugin.Catalog.AddingRecord;
				IsLoadingData = false;
			}
		}

		public void Dispose()
		{
			// Only FaceDatabaseModified subscribers are dropped. The other events and the handlers
			// attached to the group editor stay in place.
			FaceDatabaseModified = null;
		}

		/// <summary>
		/// Построить отчет для выделенной записи базы данных
		/// </summary>
		/// <param name="recordId"></param>
		private void BuildReportForSelectedRecord(object recordId)
		{
			// The command parameter must be a boxed Guid. Null or any other type does nothing.
			if (!(recordId is Guid))
				return;
			var reportSettings = new FacePluginReportSettings((Guid)recordId);
			_pluginToolSet.InteractionController.OpenReports(_faceAnalystId, reportSettings);
			// FaceDatabaseClosed is raised as soon as the reports request has been passed on.
			FaceDatabaseClosed?.Invoke();
		}

		/// <summary>
		/// Команда фильтрования записей в БД по имени и группам
		/// </summary>
		/// <param name="obj">Параметр</param>
		private void FilterRecords(object obj)
		{
			// IsFilteringEnabled only reports whether any criterion is set. The predicate filters
			// either way. For example, FirstNameFilter "an" with no groups checked gives true.
			var noNameFilterSetted = string.IsNullOrEmpty(FirstNameFilter)
				&& string.IsNullOrEmpty(SecondNameFilter)
				&& string.IsNullOrEmpty(ThirdNameFilter);
			// All on an empty GroupsFilter returns true, so having no groups counts as no group
			// filter.
			var noGroupFilterSetted = GroupsFilter.All(a => !a.IsSelected);
			IsFilteringEnabled = !noNameFilterSetted || !noGroupFilterSetted;
			// Refresh re-runs the filter predicate over every record.
			Records.Refresh();
		}

		/// <summary>
		/// Команда очистки фильтра записей в БД по имени и группам
		/// </summary>
		/// <param name="obj">Параметр</param>
		private void ClearRecordsFilters(object obj)
		{
			FirstNameFilter = string.Empty;
			SecondNameFilter = string.Empty;
			ThirdNameFilter = string.Empty;
			// Unchecks every group so the group criterion passes all records.
			foreach (FaceGroupComboWithCheckBoxesVm faceGroupComboWithCheckBoxesVm in GroupsFilter)
			{
				faceGroupComboWithCheckBoxesVm.IsSelected = false;
			}
			IsFilteringEnabled = false;
			Records.Refresh();
		}

		/// <summary>
		/// Загрузка записей и групп из БД
		/// </summary>
		private async void PrepareDataAsync()
		{
			IsLoadingData = true;
			try
			{
				// Records and groups are fetched one after the other. Both collections are cleared
				// only after both calls return, so a failure leaves the previous contents visible.
				var records = await _faceDatabaseRemoteProvider.GetRecordsAsync();
				var groups = await _faceDatabaseRemoteProvider.GetGroupsAsync();
				_allRecords.Clear();
				GroupsFilter.Clear();
				// Each record view model receives the full group list and a double-click command
				// with the same _canEdit gate.
				foreach (FaceDatabaseRecordVm record in records.Select(faceRecord => new FaceDatabaseRecordVm(_faceDatabaseRemoteProvider, faceRecord, groups)
				{
					DoubleClickCommand = new RelayCommand(OpenRecordEditor, o => _canEdit)
				}))
				{
					_allRecords.Add(record);
				}

				foreach (FaceGroup group in groups)
				{
					// Every group starts unchecked, and its integer color is converted for
					// display.
					GroupsFilter.Add(new FaceGroupComboWithCheckBoxesVm(group, false, BrushColorIntConverterHelper.GetColorFromInt(group.Color)));
				}
				Records = CollectionViewSource.GetDefaultView(_allRecords);
				// The predicate is attached again on each successful load. The filter properties
				// are read at refresh time, not captured.
				Records.Filter = vi => FilterRecords((FaceDatabaseRecordVm)vi);
			}
			catch (FaceCommandLicenseException ex)
			{
				LogManager.LogException(ex, "FaceDatabaseVm");
				// Количество лицензий в данный момент исчерпано
				IsLicenseErrorDetected = true;
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, "FaceDatabaseVm");
			}
			finally
			{
				// Raised even after a caught exception, so pending one-shot handlers always get
				// removed. Each handler checks its own state before acting.
				RecordsLoaded?.Invoke();
				IsLoadingData = false;
			}
		}

		/// <summary>
		/// Метод фильтрация записей
		/// </summary>
		/// <param name="vi">Запись</param>
		/// <returns>Возвращает значение показывающее прошла ли запись фильтр</returns>
		private bool FilterRecords(FaceDatabaseRecordVm vi)
		{
			// Matching is case-insensitive substring matching through ToLower. For example, the
			// filter "IV" against "Ivan" compares "ivan" with "iv" and passes. An empty filter
			// passes every record.
			var firstNameCheck = string.IsNullOrEmpty(FirstNameFilter) || vi.FirstName.ToLower().Contains(FirstNameFilter.ToLower());
			var secondNameCheck = string.IsNullOrEmpty(SecondNameFilter) || vi.SecondName.ToLower().Contains(SecondNameFilter.ToLower());
			var thirdNameCheck = string.IsNullOrEmpty(ThirdNameFilter) || vi.Patronymic.ToLower().Contains(ThirdNameFilter.ToLower());

			var selectedGroupsIds = GroupsFilter.Where(a => a.IsSelected).Select(a => a.Group.Id).ToList();
			// Groups combine with OR. With {A, B} selected, a record in groups {B, C} passes and a
			// record only in {C} fails.
			var groupCheck = selectedGroupsIds.Count == 0 || vi.GetRecord().Groups.Any(faceGroup => selectedGroupsIds.Contains(faceGroup.Id));
			// A record is shown only when all three name checks and the group check pass.
			return firstNameCheck && secondNameCheck && thirdNameCheck && groupCheck;
		}

		private void AddNewRecord(object obj)
		{
			// Opens an empty new-record form with a generated id, no photo and no face event.
			OpenRecordEditorWithNewRecordAsync(Guid.Empty, null, null);
		}

		private void OpenGroupsEditor(object sender)
		{
			// Only raises the flag. The view and the group editor view model handle the rest.
			IsInGroupEditingMode = true;
		}

		/// <summary>
		/// Обработчик команды удаления выделенной записи
		/// </summary>
		/// <param name="obj">Параметры</param>
		private async void DeleteSelectedRecordAsync(object obj)
		{
			// Declining the confirmation returns before any state changes.
			if (!McMessageBox.ConfirmDlg(AncestorHelper.FindActiveWindow(), string.Format(FaceRecognitionPlugin.Catalog.SureRemoveRecord, SelectedRecord.UserFullName)))
				return;

			IsLoadingData = true;
			var faceRecord = SelectedRecord.GetRecord();
			try
			{
				// A server error is logged and leaves the record in the list.
				await _faceDatabaseRemoteProvider.RemoveRecordsAsync(new System.Collections.Generic.List<Guid> { faceRecord.Id });
				// The record leaves the local list only after the server call returns.
				_allRecords.Remove(SelectedRecord);
				FaceDatabaseModified?.Invoke();
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, "FaceDatabaseVm");
			}
			finally
			{
				IsLoadingData = false;
			}
		}

		/// <summary>
		/// Обработчик команды открытия редактора выделенной записи
		/// </summary>
		/// <param name="obj">Параметры</param>
		private void OpenRecordEditor(object obj)
		{
			if (SelectedRecord == null) return;
			// A copy is taken so edits made on SelectedRecord can be rolled back by
			// CloseRecordEditor.
			_lastSelectedRecord = SelectedRecord.GetCopy();
			Description = FaceRecognitionPlugin.Catalog.RecordEditing;
			IsInRecordEditingMode = true;
		}

		/// <summary>
		/// Обработчик команды закрытия редактора выделенной записи
		/// </summary>
		/// <param name="obj">Параметры</param>
		private void CloseRecordEditor(object obj)
		{
			if (_lastSelectedRecord != null)
			{
				// Cancelling copies the snapshot's values back into the selected record instead of
				// swapping the object.
				SelectedRecord?.FillRecordFromAnother(_lastSelectedRecord);
			}
			_isNewRecord = false;
			_lastSelectedRecord = null;
			IsInRecordEditingMode = false;
		}

		/// <summary>
		/// Обработчик команды сохранения записи в редакторе выделенной записи
		/// </summary>
		/// <param name="obj">Параметры</param>
		private async void SaveRecordAsync(object obj)
		{
			IsLoadingData = true;
			// Group choices are written into the record before GetRecord, so the sent record
			// includes them.
			SelectedRecord.UpdateGroupsInRecord();
			var faceRecord = SelectedRecord.GetRecord();
			var success = true;
			try
			{
				if (_isNewRecord)
				{
					PersonsCommandResult addResult = await _faceDatabaseRemoteProvider.AddRecordAsync(faceRecord, SelectedRecord.FacePatterns);
					// Adding reports failure through ErrorMessage rather than by throwing. A null
					// result or a blank message counts as success.
					if (!String.IsNullOrWhiteSpace(addResult?.ErrorMessage))
					{
						McMessageBox.Show(AncestorHelper.FindActiveWindow(), addResult.ErrorMessage,
							FaceRecognitionPlugin.NotExcecuteCommand, McMessageBoxButton.Ok, MessageBoxType.Error);
						_allRecords.Remove(SelectedRecord);
						success = false;
					}
				}
				else
				{
					await _faceDatabaseRemoteProvider.UpdateRecordAsync(faceRecord, SelectedRecord.FacePatterns);
				}
				// This is also reached after an add that returned an error message, so subscribers
				// are notified in that case too.
				FaceDatabaseModified?.Invoke();
			}
			catch (FaceCommandProcessingException exc)
			{
				LogManager.LogException(exc, "Ошибка в SaveRecordAsync: не удалось создать индекс.");
				// A processing exception gets its own index error message, and every other
				// exception gets the generic adding error.
				McMessageBox.Show(AncestorHelper.FindActiveWindow(), FaceRecognitionPlugin.Catalog.ErrorIndexes, String.Empty,
					McMessageBoxButton.Ok, MessageBoxType.Error);
				success = false;
			}
			catch (Exception ex)
			{
				LogManager.LogException(ex, "Ошибка в SaveRecordAsync");
				McMessageBox.Show(AncestorHelper.FindActiveWindow(), FaceRecognitionPlugin.Catalog.ErrorAdding, String.Empty,
					McMessageBoxButton.Ok, MessageBoxType.Error);
				success = false;
			}
			finally
			{
				// On failure the editor stays open and _isNewRecord is kept, so a retry adds the
				// record again instead of updating it.
				if (success)
				{
					if (_isNewRecord)
					{
						// The saved new record joins the list only here, and the selection is
						// cleared.
						_allRecords.Add(SelectedRecord);
						SelectedRecord = null;
					}
					_isNewRecord = false;
					_lastSelectedRecord = null;
					IsInRecordEditingMode = false;
				}

				IsLoadingData = false;
			}
		}

		private void SelectRecordForUpdate(object obj)
		{
			// Without a pending photo or a chosen record, finding mode simply ends.
			if (FacePhotoToAdd == null || SelectedRecord == null)
			{
				ExitFindingRecordMode();
				return;
			}
			if (_allRecords == null || !_allRecords.Any())
				return;

			// The record is looked up by id in _allRecords so the photo goes onto the listed
			// instance.
			FaceDatabaseRecordVm record = _allRecords.FirstOrDefault(a => a != null && a.Id == SelectedRecord.Id);
			if (record == null)
				return;
			SelectedRecord = record;
			// The photo is added before OpenRecordEditor takes its copy, so the rollback snapshot
			// already contains the photo.
			SelectedRecord.AddFacePhotoFromFrame(FacePhotoToAdd, EventToAddForm);
			ExitFindingRecordMode();
			OpenRecordEditor(null);
		}

		private void ExitFindingRecordMode()
		{
			// Only the photo is cleared. EventToAddForm keeps its value until it is next set.
			FacePhotoToAdd = null;
			IsInFilteringRecordsMode = false;
		}
	}
}
