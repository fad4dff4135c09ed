/*
 * Keeps a newest-first, size-limited list of plate-recognition items for one channel and drives
 * the panel's visibility flags and commands. Items arrive through AddSlot, either from live
 * callers or from the archive load loop. LoadElements starts an async loop that fetches the car
 * database records and archived plate events, then rebuilds or appends Items through
 * TryLoadElements, retrying every two seconds while the load error flag stays set. AddSlot and
 * UpdateItems keep the list in time order and trim it to the size getter's MaxItemsCount, after
 * which the newest item may be raised as auto-selected. A car database change re-fetches the
 * records and refreshes or clears owner details on the existing items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Util;
using Gardalor.GUI;
using Gardalor.GUI.Reports;
using Gardalor.RealTimeFrameProviding;
using AutoVPRSPlugin;
using PlateRecognition.Client.Common;
using PlateRecognition.Client.Report;
using PlateRecognition.Common;
using GUISDK.Helpers;
using PluginDefinition = PlateRecognition.Client.PluginDefinition;

namespace PlateRecognition.Client.Visualizing
{
    /// <summary>
    /// Vm для панельки автомобильных номеров
    /// </summary>
    internal class CarViewerPanelVm : BaseViewModel
    {
        /// <summary>
        /// Set only from settings in ApplyVisualizerParams, so it is false until settings arrive
        /// and RaiseItemAutoSelectedIfNeed does nothing before then.
        /// </summary>
        private bool _isAutoSelectNewRecord;
        /// <summary>
        /// When true, AddSlot drops a record whose plate, ignoring spaces, already appears within
        /// the grouping interval. Any change to it in ApplyVisualizerParams forces a full reload.
        /// </summary>
        private bool _isGroupIdenticalPlates;
        /// <summary>
        /// Fixed at construction and combined with the view settings and the panel visibility to
        /// compute IsPlateRecognDisplayed and IsBarrierDisplayed.
        /// </summary>
        private readonly bool _isPlateRecognEnabled;
        private readonly bool _isBarrierEnabled;

        /// <summary>
        /// Raised with the first item of Items, which is the newest one.
        /// </summary>
        public event Action<CarViewerPanelItemVm> AutoSelectedElementChanged;
        public event Action SelectedElementChanged;
        /// <summary>
        /// Raised by every SetLicenseErrorState call, both when a license error occurs and after a
        /// load succeeds.
        /// </summary>
        public event Action LicenseErrorStateChanged;

        /// <summary>
        /// Время групирования по номеру (сколько раз проехала одна и таже машина, если она пересекает больше одного экземпляра этого плагина или если это просто повторное распознавание одной и той же машины тем же экземпляром).
        /// </summary>
        private int maxIntervalBetweenEventForGroupingMin = 5;

        /// <summary>
        /// Request size passed to each archive search, so one load attempt brings in at most this
        /// many plate events.
        /// </summary>
        private const int MaxArchiveRequestItemsCount = 20;

        #region Bindings
        /// <summary>
        /// Команда открыть шлагбаум
        /// </summary>
        public ICommand OpenBarrierCommand
        {
            // Value storage and change notification go through the BaseViewModel helpers keyed by
            // the property expression; the other bound properties follow the same pattern.
            get
            {
                return NotifyPropertyGet(() => OpenBarrierCommand);
            }
            set
            {
                NotifyPropertySet(() => OpenBarrierCommand, value);
            }
        }

        /// <summary>
        /// Команда закрыть шлагбаум
        /// </summary>
        public ICommand CloseBarrierCommand
        {
            get
            {
                return NotifyPropertyGet(() => CloseBarrierCommand);
            }
            set
            {
                NotifyPropertySet(() => CloseBarrierCommand, value);
            }
        }

        /// <summary>
        /// Есть ли в данный момент ошибка лицензии
        /// </summary>
        public bool IsLisenseError
        {
            get
            {
                return NotifyPropertyGet(() => IsLisenseError);
            }
            set
            {
                NotifyPropertySet(() => IsLisenseError, value);
            }
        }

        /// <summary>
        /// Можно ли отображать панельку автомобильных номеров
        /// </summary>
        public bool IsPlateRecognDisplayed
        {
            get
            {
                return NotifyPropertyGet(() => IsPlateRecognDisplayed);
            }
            set
            {
                NotifyPropertySet(() => IsPlateRecognDisplayed, value);
            }
        }

        /// <summary>
        /// Можно ли отображать кнопки с шлагбаумом (открыть, закрыть)
        /// </summary>
        public bool IsBarrierDisplayed
        {
            get
            {
                return NotifyPropertyGet(() => IsBarrierDisplayed);
            }
            set
            {
                NotifyPropertySet(() => IsBarrierDisplayed, value);
            }
        }

        /// <summary>
        /// Необходимо ли нам отображать элемент добавить автомобиль в базу данных (show add car to database element)
        /// </summary>
        public bool CanAccessForEditingDatabase
        {
            get
            {
                return NotifyPropertyGet(() => CanAccessForEditingDatabase);
            }
            set
            {
                NotifyPropertySet(() => CanAccessForEditingDatabase, value);
            }
        }

        /// <summary>
        /// Команда открыть отчеты
        /// </summary>
        public ICommand OpenReportsCommand
        {
            get
            {
                return NotifyPropertyGet(() => OpenReportsCommand);
            }
            set
            {
                NotifyPropertySet(() => OpenReportsCommand, value);
            }
        }

        /// <summary>
        /// Команда добавить авто в базу данных
        /// </summary>
        public ICommand AddToCarDatabaseCommand
        {
            get
            {
                return NotifyPropertyGet(() => AddToCarDatabaseCommand);
            }
            set
            {
                NotifyPropertySet(() => AddToCarDatabaseCommand, value);
            }
        }

        /// <summary>
        /// Команда редактировать авто в базе данных
        /// </summary>
        public ICommand EditCarDatabaseCommand
        {
            get
            {
                return NotifyPropertyGet(() => EditCarDatabaseCommand);
            }
            set
            {
                NotifyPropertySet(() => EditCarDatabaseCommand, value);
            }
        }

        /// <summary>
        /// Коллекция элементов номеров машин
        /// </summary>
        public ObservableCollection<CarViewerPanelItemVm> Items
        {
            // Ordered newest first: AddSlot inserts each item after all items with a later
            // DateTime, so index 0 holds the latest event.
            get
            {
                return NotifyPropertyGet(() => Items);
            }
            set
            {
                NotifyPropertySet(() => Items, value);
            }
        }
        #endregion

        /// <summary>
        /// Copied to every existing item in ApplyVisualizerParams, to items built in
        /// TryLoadElements and to items refreshed after a database change.
        /// </summary>
        private CarPanelAdditionalInfoTypes _carPanelAdditionalInfoType;

        private readonly Guid _channelId;

        private readonly ICarContext _carContext;

        /// <summary>
        /// Null until ApplyVisualizerParams runs; OnPanelSizeChanged hides both the plate and
        /// barrier parts while it is null.
        /// </summary>
        private CarVisualizerParams _settings;

        /// <summary>
        /// Сколько секунд отключать авто-селекцию (чтобы когда мы в архиве, то чтобы к нам приходили актуальные записи и мы их не выделяли, а то плохо будет смотреться).
        /// </summary>
        private const int DisabeAutoSelectionMaxSeconds = 60;

        /// <summary>
        /// Время окончания блокировки авто выделения нового элемента в таблице ICarViewerPanelSizeGetter
        /// </summary>
        private DateTime _disabeAutoSelectionFinishTime = DateTime.UtcNow;

        /// <summary>
        /// Read again on every call for MaxItemsCount and item dimensions, so the list always
        /// follows the current panel size.
        /// </summary>
        private readonly ICarViewerPanelSizeGetter _carViewerPanelSizeGetter;

        /// <summary>
        /// Таймаут попытки подгрузить события распознавания номеров
        /// </summary>
        private const int TryLoadTimeoutMs = 2000;

        /// <summary>
        /// Были ли проблемы при первичной подгрузке событий о распознании номеров (из за чего панель может быть пустой, даже если события имеются).
        /// </summary>
        private bool _isLoadingErrorDetected = true;

        /// <summary>
        /// Guards LoadElements so only one load loop runs at a time; calls made while a loop is
        /// active are dropped, not queued.
        /// </summary>
        private bool _syncStarted;

        /// <summary>
        /// Last visibility passed to OnPanelSizeChanged. It is false until the first call, so
        /// neither display flag can be true before then.
        /// </summary>
        private bool _isPlateVisibility;

        /// <summary>
        /// Vm панели для автомобильных номеров (визуализация коллекции автомобильных номеров)
        /// </summary>
        public CarViewerPanelVm(Guid channelId, ICarContext carContext,
           ICarViewerPanelSizeGetter carViewerPanelSizeGetter, bool isPlateRecognEnabled, bool isBarrierEnabled)
        {
            _carViewerPanelSizeGetter = carViewerPanelSizeGetter;
            _isPlateRecognEnabled = isPlateRecognEnabled;
            _isBarrierEnabled = isBarrierEnabled;
            _channelId = channelId;
            _carContext = carContext;
            // Items must exist before the database subscription below, because the handler
            // iterates it.
            this.Items = new ObservableCollection<CarViewerPanelItemVm>();

            CanAccessForEditingDatabase = carContext.PluginToolSet.CanAccessEditingAnalystPluginsInClient;

            OpenReportsCommand = new RelayCommand(this.OpenReports);
            EditCarDatabaseCommand = new RelayCommand(this.EditCarDatabase);
            AddToCarDatabaseCommand = new RelayCommand(this.AddToCarDatabase);

            // Keeps owner details on already listed items in step with the car database.
            carContext.DatabasePresenter.CarDatabaseModified += OnCarDatabaseModified;
        }

        /// <summary>
        /// Recomputes both display flags from the stored settings and pushes the size getter's
        /// current dimensions to every listed item.
        /// </summary>
        internal void OnPanelSizeChanged(bool isPlateVisibility)
        {
            _isPlateVisibility = isPlateVisibility;
            if (_settings != null)
            {
                IsPlateRecognDisplayed = _isPlateRecognEnabled && _settings.ViewMode != CarPanelViewModes.ShowNone && _isPlateVisibility;
                IsBarrierDisplayed = _isBarrierEnabled && _settings.IsShowBarrier && _isPlateVisibility;
            }
            else
            {
                IsPlateRecognDisplayed = false;
                IsBarrierDisplayed = false;
            }

            foreach (var item in Items)
            {
                item.ShowAdditionalInfo = _carViewerPanelSizeGetter.ShowAdditionalInfo;
                item.ItemWidth = _carViewerPanelSizeGetter.ItemWidth;
                item.ItemHeight = _carViewerPanelSizeGetter.OneItemHeight;
                item.AdditionalInfoWidth = _carViewerPanelSizeGetter.AdditionalInfoWidth;
            }
        }

        public void NotifyAboutLicenseErrorOccured()
        {
            IsLisenseError = true;
        }

        /// <summary>
        /// Inserts carItem at its time-ordered position unless it falls beyond capacity or is a
        /// duplicate. With needUpdateItems set, it then trims the list or triggers an append load
        /// through UpdateItems.
        /// </summary>
        public void AddSlot(CarViewerPanelItemVm carItem, bool needUpdateItems = true)
        {
            // Any incoming item clears the license error flag. Unlike SetLicenseErrorState, this
            // does not raise LicenseErrorStateChanged.
            IsLisenseError = false;
            var maxItemsCount = _carViewerPanelSizeGetter.MaxItemsCount;
            // With zero capacity, nothing is ever added.
            if (maxItemsCount < 1) return;

            // The index ends one past the last item that is newer than carItem. Example: times
            // 10:05, 10:03, 10:01 and a new item at 10:02 give index 2. Equal times do not count
            // as newer, so a new item goes before an existing item with the same time.
            var indexForInsert = 0;
            for (var i=0; i < this.Items.Count; i++)
            {
                if (carItem.DateTime < this.Items[i].DateTime)
                {
                    indexForInsert = i+1;
                }
            }
            // Only an index above capacity is rejected. An index equal to MaxItemsCount still
            // inserts, making the list one item over until UpdateItems removes the oldest.
            if(indexForInsert > maxItemsCount)
            {
                return;
            }

            if (_isGroupIdenticalPlates && CheckShouldSkip(carItem)) return;

            // An exact match on time and plate text is skipped, so reloading over existing items
            // does not duplicate them.
            if (Items.Any(a => a.DateTime == carItem.DateTime
                               && a.PlateStr == carItem.PlateStr))
                return;

            // New items take the current sizes here, because OnPanelSizeChanged only updates items
            // already in the list.
            carItem.ItemHeight = _carViewerPanelSizeGetter.OneItemHeight;
            carItem.ItemWidth = _carViewerPanelSizeGetter.ItemWidth;
            carItem.AdditionalInfoWidth = _carViewerPanelSizeGetter.AdditionalInfoWidth;
            carItem.ShowAdditionalInfo = _carViewerPanelSizeGetter.ShowAdditionalInfo;

            this.Items.Insert(indexForInsert, carItem);

            if (needUpdateItems)
            {
                UpdateItems();
            }
        }

        /// <summary>
        /// RaiseItemAutoSelectedIfNeed suppresses selection only while the remaining time is
        /// between 0 and 60 seconds. With a duration of 100, suppression therefore begins only once
        /// less than 60 seconds remain.
        /// </summary>
        public void DisabeTemporallyAutoSelection(double durationSeconds)
        {
            _disabeAutoSelectionFinishTime = DateTime.UtcNow.AddSeconds(durationSeconds);
        }
        
        /// <summary>
        /// Without append mode, the loop runs only while the load error flag is set. The flag
        /// starts true, so the first call performs a full load.
        /// </summary>
        public void LoadElements(bool needToLoadAndAppendAdditionalItems = false)
        {
            if (_syncStarted)
            {
                return;
            }
            StartLoadElementsWhileNotSuccessAsync(needToLoadAndAppendAdditionalItems);
        }

        public void ApplyVisualizerParams(CarVisualizerParams settings)
        {
            _settings = settings;
            IsPlateRecognDisplayed = _isPlateRecognEnabled && settings.ViewMode != CarPanelViewModes.ShowNone && _isPlateVisibility;
            IsBarrierDisplayed = _isBarrierEnabled && settings.IsShowBarrier && _isPlateVisibility;

            // The settings flag is inverted: DisableAutoSelectNewRecord true turns auto-selection
            // off.
            _isAutoSelectNewRecord = !settings.DisableAutoSelectNewRecord;

            // A reload happens only when grouping actually changes. Setting the error flag makes
            // the loop run in non-append mode, which clears Items and rebuilds them under the new
            // grouping rule.
            if (_isGroupIdenticalPlates != settings.IsGroupIdenticalPlates)
            {
                _isGroupIdenticalPlates = settings.IsGroupIdenticalPlates;
                _isLoadingErrorDetected = true;
                LoadElements();
            }

            //Обновляем информацию в таблице автомобильных номеров
            _carPanelAdditionalInfoType = settings.CarPanelAdditionalInfoType;
            foreach (var item in Items)
            {
                item.CarPanelAdditionalInfoType = _carPanelAdditionalInfoType;
            }
        }

        /// <summary>
        /// If there is room for more items, it starts an append load and returns; that load raises
        /// auto-selection itself from TryLoadElements. Otherwise it removes from the end, which
        /// holds the oldest items. Example: with capacity 4 and 6 items, the last 2 are removed.
        /// </summary>
        public void UpdateItems()
        {
            var maxItemsCount = _carViewerPanelSizeGetter.MaxItemsCount;

            if (maxItemsCount > this.Items.Count)
            {
                LoadElements(true);
                return;
            }

            while (this.Items.Any() && this.Items.Count > maxItemsCount)
            {
                this.Items.RemoveAt(this.Items.Count - 1);
            }

            RaiseItemAutoSelectedIfNeed();
        }

        /// <summary>
        /// Loops until a load succeeds. In append mode it makes at least one attempt even if no
        /// error is flagged.
        /// </summary>
        private async void StartLoadElementsWhileNotSuccessAsync(bool needToLoadAndAppendAdditionalItems = false)
        {
            _syncStarted = true;
            try
            {
                var eventsReader = _carContext.PluginToolSet.ArchiveEventsReader;

                while (_isLoadingErrorDetected || needToLoadAndAppendAdditionalItems)
                {
                    try
                    {
                        // The car database records are fetched first so each archived plate can be
                        // matched to an owner record.
                        var carRecords = await Task.Run(() => _carContext.RemoteProvider.GetRecordsAsync());

                        // The query covers only this channel and the plate event id, includes all
                        // categories, and requests up to MaxArchiveRequestItemsCount events.
                        var archiveEvents = await Task.Run(() => eventsReader.FindSpecialEvents(new SpecialEventsSearchParams(
                            SelectedItemsStrict<Guid>.CreateStrictSelective(new [] {_channelId}),
                            PluginDefinition.PlateEventId, 
                            SelectedItems<EventCategories>.CreateAll(), 
                            null, null, false, 0, MaxArchiveRequestItemsCount, null, new RawQueryOptions())));

                        TryLoadElements(archiveEvents, carRecords, needToLoadAndAppendAdditionalItems);
                        // TryLoadElements resets the error flag when it completes, so a finished
                        // pass ends the loop.
                        if (!_isLoadingErrorDetected)
                        {
                            break; //Success loaded
                        }

                        await Task.Delay(TryLoadTimeoutMs);
                    }
                    catch (CarCommandLicenseException exc)
                    {
                        // The license error keeps the error flag true, so the loop condition holds
                        // and another attempt follows.
                        SetLicenseErrorState(true);
                        PlateRecognitionCommon.Logger.LogInfo($"{exc}\nChannel {_channelId} has license errors. Fail loading database.");
                    }
                    catch (OperationCanceledException exc)
                    {
                        // A cancellation ends the loop without another attempt.
                        PlateRecognitionCommon.Logger.LogException(exc, "Error happends while trying load records");
                        break;
                    }
                    catch (Exception exc)
                    {
                        PlateRecognitionCommon.Logger.LogException(exc, "Error happends while trying TryLoadElementsAsync");
                        // Any other failure is logged and retried after TryLoadTimeoutMs.
                        await Task.Delay(TryLoadTimeoutMs);
                    }
                }

                // Clearing the guard after the loop exits lets later LoadElements calls start a
                // new loop.
                _syncStarted = false;
            }
            catch (Exception exc)
            {
                PlateRecognitionCommon.Logger.LogException(exc, "Error happends while trying LoadElementsAsync");
            }
        }

        private bool CheckShouldSkip(CarViewerPanelItemVm carItem)
        {
            var existOnes = Items.Where(x=> x.PlateStr.Replace(" ", "") == carItem.PlateStr.Replace(" ", "")).ToList();

            if (!existOnes.Any()) return false;

            foreach (var existOne in existOnes)
            {
                if ((carItem.DateTime - existOne.DateTime).TotalMinutes < maxIntervalBetweenEventForGroupingMin)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turns archived plate events into item VMs and passes each through AddSlot, then marks
        /// the load as successful.
        /// </summary>
        private void TryLoadElements(FindSpecialEventsResult result, List<CarRecord> carRecords, bool needToAppendNewItems)
        {
            if (!needToAppendNewItems)
            {
                // In non-append mode the list is rebuilt from the archive result alone.
                this.Items.Clear();
            }

            foreach (var archiveEvent in result.Events)
            {
                var plateRecEv = (PlateRecognizedEvent)archiveEvent.RawEvent;

                // Gets the first database record whose Like matches the plate text, or null when
                // none matches.
                var carRecord = carRecords.FirstOrDefault(record => record.Like(plateRecEv.PlateText));

                // Events in category UserSpecified1 are shown as the barrier having opened.
                var isBarrierOpened = archiveEvent.EventCategory == EventCategories.UserSpecified1;

                var itemVm = new CarViewerPanelItemVm(
                    plateRecEv,
                    archiveEvent.ChannelId,
                    carRecord,
                    _carContext.PluginToolSet,
                    isBarrierOpened)
                    {
                        Direction = plateRecEv.Direction,
                        CarPanelAdditionalInfoType = _carPanelAdditionalInfoType
                    };

                // A failure on one event is logged and skipped, so the remaining events are still
                // added.
                try
                {
                    // In append mode, AddSlot also runs UpdateItems. Any LoadElements it triggers
                    // returns at once because _syncStarted is still set.
                    AddSlot(itemVm, needToAppendNewItems);
                }
                catch (Exception exc)
                {
                    PlateRecognitionCommon.Logger.LogException(exc, "Ошибка при визуализации события");
                }
            }

            //Ошибок не обнаружено, поэтому ставим соотвественно соответсвующие признаки успеха 
            SetLicenseErrorState(false);
            RaiseItemAutoSelectedIfNeed();
        }

        /// <summary>
        /// One flag drives both the retry loop and the UI, so setting it to false also marks the
        /// load as successful.
        /// </summary>
        private void SetLicenseErrorState(bool isLicenseErrorOccured)
        {
            _isLoadingErrorDetected = isLicenseErrorOccured;
            this.IsLisenseError = isLicenseErrorOccured;
            if (LicenseErrorStateChanged != null)
            {
                LicenseErrorStateChanged();
            }
        }

        /// <summary>
        /// Re-fetches all records and matches each listed item by plate, ignoring spaces. Items
        /// with a matching record get its details, and items without one are reset.
        /// </summary>
        private async void OnCarDatabaseModified()
        {
            List<CarRecord> carRecords;
            try
            {
                carRecords = await _carContext.RemoteProvider.GetRecordsAsync();
            }
            catch (Exception exc)
            {
                PlateRecognitionCommon.Logger.LogException(exc, "Error happends while trying load records");
                // If the fetch fails, the items keep their current details.
                return;
            }

            foreach (var carReportRecordVm in Items)
            {
                // Every matching record is applied in turn, so when several match, the values of
                // the last one remain.
                foreach (var record in carRecords.Where(r => r.LicensePlateNumber.Replace(" ", string.Empty) == carReportRecordVm.PlateStr.Replace(" ", string.Empty)))
                {
                    SetCarReportRecordVm(carReportRecordVm, record);
                }
                if (carRecords.All(a => a.LicensePlateNumber.Replace(" ", string.Empty) != carReportRecordVm.PlateStr.Replace(" ", string.Empty)))
                {
                    UnGroupCarReportRecordVm(carReportRecordVm);
                }
            }

            if (SelectedElementChanged != null)
            {
                SelectedElementChanged();
            }
        }

        private void SetCarReportRecordVm(CarViewerPanelItemVm carReportRecordVm, CarRecord source)
        {
            // The owner is formatted in the order second, first, third name, separated by single
            // spaces.
            carReportRecordVm.CarOwner = $"{source.CarOwnerSecondName} {source.CarOwnerFirstName} {source.CarOwnerThirdName}";
            carReportRecordVm.CarModel = source.CarModel;
            carReportRecordVm.CarColor = source.CarColor;
            carReportRecordVm.AdditionalInfo = source.AdditionalInfo;
            carReportRecordVm.HasInCarDatabase = true;
            // Group names are joined with ", ", for example "Staff, Guests", with no separator
            // before the first name.
            var groups = string.Empty;
            foreach (var groupVm in source.Groups)
            {
                if (!string.IsNullOrEmpty(groups))
                {
                    groups += ", ";
                }

                groups += groupVm.Name;
            }
            carReportRecordVm.GroupsStr = groups;
            // One color per group is combined into a single brush for the item.
            var groupColors = source.Groups.Select(group => BrushColorIntConverterHelper.GetColorFromInt(@group.Color)).ToList();
            carReportRecordVm.GroupsBrush = BrushColorIntConverterHelper.GetBrushFromColor(groupColors);

            carReportRecordVm.SetToolTip();
            carReportRecordVm.CarPanelAdditionalInfoType = _carPanelAdditionalInfoType;
        }

        /// <summary>
        /// Resets every database-derived field, including the alarm flag, and sets the group brush
        /// from an empty color list.
        /// </summary>
        private void UnGroupCarReportRecordVm(CarViewerPanelItemVm carReportRecordVm)
        {
            carReportRecordVm.CarOwner = string.Empty;
            carReportRecordVm.CarModel = string.Empty;
            carReportRecordVm.CarColor = string.Empty;
            carReportRecordVm.AdditionalInfo = string.Empty;
            carReportRecordVm.TooltipText = string.Empty;
            carReportRecordVm.HasInCarDatabase = false;
            carReportRecordVm.IsAlarm = false;
            carReportRecordVm.GroupsStr = string.Empty;
            carReportRecordVm.GroupsBrush = BrushColorIntConverterHelper.GetBrushFromColor(new List<System.Windows.Media.Color>());
            carReportRecordVm.SetToolTip();
            carReportRecordVm.CarPanelAdditionalInfoType = _carPanelAdditionalInfoType;
        }

        private void AddToCarDatabase(object sender)
        {
            // Arguments that are not item VMs are ignored; EditCarDatabase does the same but
            // passes false instead of true.
            var record = sender as CarViewerPanelItemVm;
            if(record == null) return;
            _carContext.DatabasePresenter.ShowModal(true, record.PlateStr);
        }

        private void EditCarDatabase(object sender)
        {
            var record = sender as CarViewerPanelItemVm;
            if (record == null) return;
            _carContext.DatabasePresenter.ShowModal(false, record.PlateStr);
        }

        private void OpenReports(object sender)
        {
            var record = sender as CarViewerPanelItemVm;
            var reportId = new Guid("b102c212-4e53-3ba0-83a3-e761274bcba9");
            // Without an item argument, the report opens with an empty plate string.
            var settings = new CarPluginReportSettings(record == null? string.Empty : record.PlateStr);
           _carContext.PluginToolSet.InteractionController.OpenReports(reportId, settings);
        }

        /// <summary>
        /// Raises AutoSelectedElementChanged for the newest item unless auto-selection is off, the
        /// list is empty, or a temporary suppression is active.
        /// </summary>
        private void RaiseItemAutoSelectedIfNeed()
        {
            if (!_isAutoSelectNewRecord)
            {
                return;
            }

            if (this.Items.Count < 1)
            {
                return;
            }

            // Example: a finish time 30 s ahead gives 30, so selection is skipped. A finish time
            // already past gives a negative value, so selection proceeds.
            var disableSeconds = (_disabeAutoSelectionFinishTime - DateTime.UtcNow).TotalSeconds;
            if(disableSeconds > 0 && disableSeconds < DisabeAutoSelectionMaxSeconds) return;
            
            AutoSelectedElementChanged.Invoke(this.Items.First());
        }
    }
}
