/*
 * Keeps a bounded, newest-first list of face detection events for one channel, together with the
 * commands the panel binds to. Items arrive in two ways: from an archive query that is retried
 * every two seconds until it succeeds, or one at a time through AddFaceRecord. Both paths place
 * items by timestamp, skip duplicates and trim the list to the limit reported by the size getter.
 * The archive loop and the database-modified handler join events with face catalog records from
 * the remote provider to fill in names and groups. After an add, or a trim that leaves no free
 * slot, the first item is offered through ItemAutoSelected unless auto-selection is off or
 * temporarily suppressed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardalor;
using Gardalor.Util;
using Gardalor.Archiving;
using Gardalor.GUI;
using Gardalor.GUI.Reports;
using Gardalor.RealTimeFrameProviding;
using FaceRecognition.Client.Common;
using FaceRecognition.Common;
using FaceRecognition.Events;
using GUISDK.Helpers;
using Localization;

namespace FaceRecognition.Client.Visualizing
{
    internal class FaceViewerPanelVm : BaseViewModel
    {
        /// <summary>
        /// Event type identifier passed to the archive search, so only events of this type are
        /// returned for the channel.
        /// </summary>
        private static readonly Guid EventId = new Guid("427F1CC3-2C2F-4F50-8865-56AE99C3610D");

        private readonly Guid _channelId;
        private readonly IFaceContext _faceContext;

        /// <summary>
        /// Supplies the item limit and the sizes applied to every item. MaxItemsCount is read anew
        /// on each add or trim, so a layout change takes effect on the next call.
        /// </summary>
        private readonly IFaceViewerPanelSizeGetter _faceViewerPanelSizeGetter;

        public double OneItemHeight => _faceViewerPanelSizeGetter.OneItemHeight;

        public bool IsFacesDisplayed
        {
            get { return NotifyPropertyGet(() => IsFacesDisplayed); }
            set { NotifyPropertySet(() => IsFacesDisplayed, value); }
        }

        public bool LicenseErrorDetected
        {
            get { return NotifyPropertyGet(() => LicenseErrorDetected); }
            set { NotifyPropertySet(() => LicenseErrorDetected, value); }
        }

        public ObservableCollection<FaceViewerPanelItemVm> Items
        {
            get { return NotifyPropertyGet(() => Items); }
            set { NotifyPropertySet(() => Items, value); }
        }

        public bool CanAccessForEditingDatabase
        {
            get { return NotifyPropertyGet(() => CanAccessForEditingDatabase); }
            set { NotifyPropertySet(() => CanAccessForEditingDatabase, value); }
        }

        public ICommand OpenReportsCommand
        {
            get { return NotifyPropertyGet(() => OpenReportsCommand); }
            set { NotifyPropertySet(() => OpenReportsCommand, value); }
        }

        public ICommand AddToFaceDatabaseCommand
        {
            get { return NotifyPropertyGet(() => AddToFaceDatabaseCommand); }
            set { NotifyPropertySet(() => AddToFaceDatabaseCommand, value); }
        }

        public ICommand EditFaceDatabaseCommand
        {
            get { return NotifyPropertyGet(() => EditFaceDatabaseCommand); }
            set { NotifyPropertySet(() => EditFaceDatabaseCommand, value); }
        }

        public event Action<FaceViewerPanelItemVm, bool> ItemAutoSelected;

        public event Action SelectedElementChanged;

        public event Action<string> ShowError;

        /// <summary>
        /// Checked before each automatic selection. ApplyVisualizerParams sets it to the inverse of
        /// DisableAutoSelectNewRecord.
        /// </summary>
        public bool IsAutoSelectNewRecord { get; set; }

        public bool OnlyIdentifiedFaces => _onlyIdentifiedFaces;

        /// <summary>
        /// Archive queries always ask for the first 20 matching events, starting at offset 0.
        /// </summary>
        private const int MaxArchiveRequestItemsCount = 20;
        /// <summary>
        /// Upper bound on the suppression window that RaiseItemAutoSelectedIfNeed honours; see
        /// there for how longer durations behave.
        /// </summary>
        private const int DisabeAutoSelectionMaxSeconds = 60;
        /// <summary>
        /// Pause in milliseconds between retries of the archive load loop.
        /// </summary>
        private const int TryLoadTimeoutMs = 2000;

        /// <summary>
        /// Starts at the current time, so no suppression is active until
        /// DisabeTemporallyAutoSelection moves it forward.
        /// </summary>
        private DateTime _disabeAutoSelectionFinishTime = DateTime.UtcNow;
        private bool _onlyIdentifiedFaces;
        /// <summary>
        /// Starts true so the first LoadElements call enters the retry loop. It drops to false only
        /// after a successful TryLoadElements.
        /// </summary>
        private bool _isLoadingErrorDetected = true;
        private FacePanelAdditionalInfoTypes _facePanelAdditionalInfoTypes;

        public FaceViewerPanelVm(Guid channelId, IFaceContext faceContext,
            IFaceViewerPanelSizeGetter faceViewerPanelSizeGetter)
        {
            _channelId = channelId;
            _faceContext = faceContext;
            _faceViewerPanelSizeGetter = faceViewerPanelSizeGetter;

            Items = new ObservableCollection<FaceViewerPanelItemVm>();
            CanAccessForEditingDatabase = faceContext.PluginToolSet.CanAccessEditingAnalystPluginsInClient;

            OpenReportsCommand = new RelayCommand(OpenReports);
            EditFaceDatabaseCommand = new RelayCommand(EditFaceDatabase);
            AddToFaceDatabaseCommand = new RelayCommand(AddToFaceDatabase);

            // Keeps shown names and groups in step with catalog edits; see OnFaceDatabaseModified.
            _faceContext.DatabasePresenter.FaceDatabaseModified += OnFaceDatabaseModified;
        }

        /// <summary>
        /// Pushes the current size getter values into every existing item so each one lays out
        /// again after the panel is resized.
        /// </summary>
        internal void OnPanelSizeChanged()
        {
            foreach (var faceViewerPanelItemVm in Items)
            {
                faceViewerPanelItemVm.ShowAdditionalInfo = _faceViewerPanelSizeGetter.ShowAdditionalInfo;
                faceViewerPanelItemVm.ItemWidth = _faceViewerPanelSizeGetter.ItemWidth;
                faceViewerPanelItemVm.ItemHeight = _faceViewerPanelSizeGetter.OneItemHeight;
                faceViewerPanelItemVm.AdditionalInfoWidth = _faceViewerPanelSizeGetter.AdditionalInfoWidth;
            }
        }

        /// <summary>
        /// Inserts one item at its time-ordered place in the newest-first list if it fits within
        /// the limit, is not already present and passes the identified-only filter. It then trims
        /// the tail and may auto-select the first item.
        /// </summary>
        public void AddFaceRecord(FaceViewerPanelItemVm faceItem)
        {
            int maxItemsCount = _faceViewerPanelSizeGetter.MaxItemsCount;
            // A limit below one means the panel has no room, so nothing is added.
            if (maxItemsCount < 1) return;

            // Finds the slot after the last item that is newer than the new one. Example: shown
            // times 10, 8, 5 and a new item at 7 give index 2, so it lands between 8 and 5. An
            // item newer than all of them stays at index 0.
            int newElementFromListIndex = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                if (faceItem.DateTime < Items[i].DateTime) newElementFromListIndex = i + 1;
            }

            // An index past the limit means every shown slot already holds a newer event.
            if (newElementFromListIndex > maxItemsCount) return;

            // Passes when the identified-only filter is off or the item has a catalog entry.
            // Duplicates are recognised by the same timestamp and Id, which lets reloaded archive
            // events merge with the existing items.
            bool onlyIdentifiedOrNoUsesLogic = !_onlyIdentifiedFaces || faceItem.HasInCatalog;
            if (Items.Any(a => a.DateTime == faceItem.DateTime && a.Id == faceItem.Id) ||
                !onlyIdentifiedOrNoUsesLogic) return;

            // Items take the current layout sizes before insertion, so bindings see the final
            // values.
            faceItem.ItemHeight = _faceViewerPanelSizeGetter.OneItemHeight;
            faceItem.ItemWidth = _faceViewerPanelSizeGetter.ItemWidth;
            faceItem.AdditionalInfoWidth = _faceViewerPanelSizeGetter.AdditionalInfoWidth;
            faceItem.ShowAdditionalInfo = _faceViewerPanelSizeGetter.ShowAdditionalInfo;

            Items.Insert(newElementFromListIndex, faceItem);

            // Drops the oldest entries from the tail until the count is within the limit.
            while (Items.Count > 0 && Items.Count > maxItemsCount)
            {
                Items.RemoveAt(Items.Count - 1);
            }

            RaiseItemAutoSelectedIfNeed();
        }

        /// <summary>
        /// Starts the archive load loop unless one is already running. A call made while the loop
        /// runs is dropped, not queued.
        /// </summary>
        public void LoadElements(bool needToLoadAndAppendAdditionalItems = false)
        {
            if (_syncStarted) return;
            StartLoadElementsWhileNotSuccessAsync(needToLoadAndAppendAdditionalItems);
        }

        public void ApplyVisualizerParams(FaceVisualizerParams faceVisualizerParams)
        {
            // A view mode of ShowNone hides the panel content; any other mode shows it.
            IsFacesDisplayed = faceVisualizerParams.ViewMode != FacePanelViewModes.ShowNone;
            IsAutoSelectNewRecord = !faceVisualizerParams.DisableAutoSelectNewRecord;

            // Only a change of the identified-only filter triggers a reload. The error flag is
            // forced on so the loop runs, and the non-append reload replaces the list with freshly
            // filtered events.
            if (_onlyIdentifiedFaces != faceVisualizerParams.OnlyIdentifiedFaces)
            {
                _onlyIdentifiedFaces = faceVisualizerParams.OnlyIdentifiedFaces;
                _isLoadingErrorDetected = true;
                LoadElements();
            }
            _facePanelAdditionalInfoTypes = faceVisualizerParams.FacePanelAdditionalInfoType;

            // The info type is copied into every existing item so all of them switch display at
            // once. New items receive it when they are created.
            foreach (var faceViewerPanelItemVm in Items)
            {
                faceViewerPanelItemVm.FacePanelAdditionalInfoTypes = _facePanelAdditionalInfoTypes;
            }
        }

        /// <summary>
        /// Trims the list to the current limit. If slots remain free, an archive load in append
        /// mode fills them. Otherwise the first item is offered for selection with false as the
        /// second argument, whereas an add sends true.
        /// </summary>
        public void RemoveItemsIfNeed()
        {
            int maxItemsCount = _faceViewerPanelSizeGetter.MaxItemsCount;
            while (Items.Count > 0 && Items.Count > maxItemsCount)
            {
                Items.RemoveAt(Items.Count - 1);
            }

            if (maxItemsCount > Items.Count)
            {
                LoadElements(true);
                return;
            }

            if (IsAutoSelectNewRecord && Items.Count > 0)
            {
                ItemAutoSelected.Invoke(Items.First(), false);
            }
        }

        /// <summary>
        /// Suppresses automatic selection until now plus the given duration.
        /// RaiseItemAutoSelectedIfNeed decides how the window is applied.
        /// </summary>
        public void DisabeTemporallyAutoSelection(double durationSeconds)
        {
            _disabeAutoSelectionFinishTime = DateTime.UtcNow.AddSeconds(durationSeconds);
        }

        /// <summary>
        /// One flag drives both the retry loop and the license indicator. True keeps
        /// StartLoadElementsWhileNotSuccessAsync retrying; false lets it stop.
        /// </summary>
        private void SetLicenseErrorState(bool isLicenseErrorOccured)
        {
            _isLoadingErrorDetected = isLicenseErrorOccured;
            LicenseErrorDetected = isLicenseErrorOccured;
        }

        /// <summary>
        /// Runs when the face database changes. It fetches all catalog records, then refreshes or
        /// clears each shown item by Id, and in identified-only mode drops items that lost their
        /// catalog entry. A failed fetch is logged and leaves the items unchanged.
        /// </summary>
        private async void OnFaceDatabaseModified()
        {
            List<FaceRecord> records;
            try
            {
                records = await _faceContext.RemoteProvider.GetRecordsAsync();
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "Error happends while trying load records");
                return;
            }
            // Removals are collected and applied after the loop, because changing an
            // ObservableCollection while enumerating it throws InvalidOperationException.
            var itemsForRemove = new List<FaceViewerPanelItemVm>();
            foreach (var viewItem in Items)
            {
                foreach (var record in records.Where(record => record.Id == viewItem.Id))
                {
                    viewItem.UserFullName = $"{record.FirstName} {record.Patronymic} {record.LastName}";
                    viewItem.AdditionalInfo = record.AdditionalInfo;
                    viewItem.FacePanelAdditionalInfoTypes = _facePanelAdditionalInfoTypes;
                    SetGroupsForViewItem(record, viewItem);
                }

                // An item with no matching record is reset to the unidentified state. This also
                // clears HasInCatalog, which the removal check below reads.
                if (records.All(a => a.Id != viewItem.Id))
                {
                    ClearFaceReportRecordVm(viewItem);
                }

                if (_onlyIdentifiedFaces && !viewItem.HasInCatalog) itemsForRemove.Add(viewItem);
            }


            if (_onlyIdentifiedFaces)
            {
                foreach (var itemForRemove in itemsForRemove)
                {
                    Items.Remove(itemForRemove);
                }
            }

            // Lets listeners refresh whatever depends on the selected item's updated data.
            SelectedElementChanged?.Invoke();
        }

        /// <summary>
        /// Resets an item to the unidentified state: empty name, info and groups, and a groups
        /// brush built from an empty color list.
        /// </summary>
        private void ClearFaceReportRecordVm(FaceViewerPanelItemVm faceReportRecordVm)
        {
            faceReportRecordVm.UserFullName = string.Empty;
            faceReportRecordVm.HasInCatalog = false;
            faceReportRecordVm.AdditionalInfo = string.Empty;
            faceReportRecordVm.FacePanelAdditionalInfoTypes = _facePanelAdditionalInfoTypes;
            faceReportRecordVm.GroupsBrush = faceReportRecordVm.GroupsBrush =
                BrushColorIntConverterHelper.GetBrushFromColor(new List<System.Windows.Media.Color>());
            faceReportRecordVm.GroupsStr = string.Empty;
        }

        /// <summary>
        /// Builds items from one archive result, replacing the list unless appending, and routes
        /// each through AddFaceRecord so ordering, filtering, duplicate checks and the limit apply.
        /// An event that is not a FaceDetectedNotifyEvent throws and aborts the whole pass, so the
        /// caller retries. An error inside AddFaceRecord is only logged, and the remaining events
        /// continue.
        /// </summary>
        private void TryLoadElements(FindSpecialEventsResult result, List<FaceRecord> faceCatalogRecords,
            bool needToAppendNewItems)
        {
            if (!needToAppendNewItems)
            {
                Items.Clear();
            }

            foreach (var archiveEvent in result.Events)
            {
                var recognizedEvent = archiveEvent.RawEvent as FaceDetectedNotifyEvent;
                if (recognizedEvent == null) throw new FaceException("Alert event null");

                // The record stays null when the face is not in the catalog.
                var record = faceCatalogRecords.FirstOrDefault(faceCatalogRecord =>
                    Equals(faceCatalogRecord.Id, recognizedEvent.FaceId));

                // Events in the Alarm category are flagged as main.
                bool isMain = archiveEvent.EventCategory == EventCategories.Alarm;

                var faceViewerPanelVm =
                    new FaceViewerPanelItemVm(recognizedEvent, "", record, _channelId, _faceContext, isMain,
                        OneItemHeight)
                    {
                        FacePanelAdditionalInfoTypes = _facePanelAdditionalInfoTypes
                    };
                try
                {
                    AddFaceRecord(faceViewerPanelVm);
                }
                catch (Exception e)
                {
                    LogManager.LogException(e, "Ошибка при визуализации события из архива");
                }
            }

            // Reaching this point counts as success: clearing the error flag ends the retry loop.
            SetLicenseErrorState(false);
        }

        /// <summary>
        /// Set while the load loop runs so that LoadElements does not start a second one.
        /// </summary>
        private bool _syncStarted;

        /// <summary>
        /// Async void loop that queries the archive and the catalog and loads the results,
        /// repeating while the error flag is set or append mode was requested. Success breaks out
        /// of the loop. License errors set the license state and go round again, cancellation stops
        /// the loop, and other errors wait TryLoadTimeoutMs before retrying. Continuations resume
        /// on the captured context, so when the loop is started on the UI thread, Items is changed
        /// there.
        /// </summary>
        private async void StartLoadElementsWhileNotSuccessAsync(bool needToLoadAndAppendAdditionalItems = false)
        {
            _syncStarted = true;
            try
            {
                var archiveQueryProvider = _faceContext.PluginToolSet.ArchiveEventsReader;
                while (_isLoadingErrorDetected || needToLoadAndAppendAdditionalItems)
                {
                    try
                    {
                        // In identified-only mode the query adds an equality comparison against
                        // true, so the archive filters events before they arrive.
                        var rawQueryOptions = new RawQueryOptions();
                        if (_onlyIdentifiedFaces)
                        {
                            rawQueryOptions.AddComparison(1, ArchiveDbDataComparisonTypes.Equal, true);
                        }

                        FindSpecialEventsResult result = null;
                        // FindSpecialEvents is synchronous, so it runs on the thread pool. The
                        // search covers this channel only, all event categories, offset 0 and at
                        // most MaxArchiveRequestItemsCount events.
                        await Task.Run(() =>
                        {
                            result = archiveQueryProvider.FindSpecialEvents(
                                new SpecialEventsSearchParams(
                                    SelectedItemsStrict<Guid>.CreateStrictSelective(new List<Guid> {_channelId}),
                                    EventId,
                                    SelectedItems<EventCategories>.CreateAll(),
                                    null, null,
                                    false, 0, MaxArchiveRequestItemsCount, null, rawQueryOptions)
                            );
                        });

                        // Task.Run unwraps the returned task, so this awaits the catalog list
                        // itself.
                        List<FaceRecord> faceCatalogRecords =
                            await Task.Run(() => _faceContext.RemoteProvider.GetRecordsAsync());

                        TryLoadElements(result, faceCatalogRecords, needToLoadAndAppendAdditionalItems);

                        // In append mode this break is the normal exit, since the loop condition
                        // stays true for the whole call.
                        if (!_isLoadingErrorDetected) break;

                        await Task.Delay(TryLoadTimeoutMs);
                    }
                    catch (FaceCommandLicenseException e)
                    {
                        SetLicenseErrorState(true);
                        LogManager.LogInfo(string.Format("{0}\nChannel {1} has license errors. Fail loading database.",
                            e, _channelId));
                    }
                    catch (OperationCanceledException e)
                    {
                        LogManager.LogException(e, "Error happends while trying load records");
                        break;
                    }
                    catch (Exception e)
                    {
                        LogManager.LogException(e, "Error happends while trying TryLoadElementsAsync");
                        await Task.Delay(TryLoadTimeoutMs);
                    }
                }

                // Cleared once the loop has ended, allowing the next LoadElements call to start a
                // new one.
                _syncStarted = false;
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "Error happends while trying LoadElementsAsync");
            }
        }

        /// <summary>
        /// Marks the item as catalogued and builds its groups display: a brush from the group
        /// colors and the names joined with commas. Example: groups named A and B give "A, B"; null
        /// groups give an empty string and a brush from an empty color list.
        /// </summary>
        private void SetGroupsForViewItem(FaceRecord record, FaceViewerPanelItemVm faceReportRecordVm)
        {
            faceReportRecordVm.HasInCatalog = true;
            var groupsBrush = record.Groups?.Select(group => BrushColorIntConverterHelper.GetColorFromInt(group.Color))
                .ToList() ?? new List<System.Windows.Media.Color>();
            faceReportRecordVm.GroupsBrush = BrushColorIntConverterHelper.GetBrushFromColor(groupsBrush);

            var groupsStr = string.Empty;
            if (record.Groups == null)
            {
                faceReportRecordVm.GroupsStr = groupsStr;
                return;
            }
            foreach (var group in record.Groups)
            {
                if (!string.IsNullOrEmpty(groupsStr))
                {
                    groupsStr += ", ";
                }

                groupsStr += group.Name;
            }

            faceReportRecordVm.GroupsStr = groupsStr;
        }

        /// <summary>
        /// Opens the reports view for the context's analyst with empty report settings; the command
        /// parameter is ignored.
        /// </summary>
        private void OpenReports(object sender)
        {
            _faceContext.PluginToolSet.InteractionController.OpenReports(_faceContext.AnalystId,
                PluginReportSettings.Empty);
        }

        /// <summary>
        /// Expects the item as the command parameter and ignores anything else. Without an archive
        /// frame, the localized error is raised through ShowError instead of adding a record.
        /// </summary>
        private void AddToFaceDatabase(object sender)
        {
            var faceViewerPanelItemVm = sender as FaceViewerPanelItemVm;
            if (faceViewerPanelItemVm == null) return;

            if (!faceViewerPanelItemVm.IsArchiveFrameEnabled)
            {
                ShowError?.Invoke(Strings.FaceRecognitionPlugin.Catalog.ErrorAddingNoArchive);
                return;
            }

            _faceContext.DatabasePresenter.AddNewRecord(faceViewerPanelItemVm.Id,
                faceViewerPanelItemVm.Photo, faceViewerPanelItemVm.Event);
        }

        /// <summary>
        /// Selects the catalog record matching the item's Id in the database presenter; other
        /// parameter types are ignored.
        /// </summary>
        private void EditFaceDatabase(object sender)
        {
            var faceViewerPanelItemVm = sender as FaceViewerPanelItemVm;
            if (faceViewerPanelItemVm == null) return;

            _faceContext.DatabasePresenter.SelectRecord(faceViewerPanelItemVm.Id);
        }

        /// <summary>
        /// Offers the newest item for selection when auto-selection is on, the list is not empty
        /// and no suppression window is active.
        /// </summary>
        private void RaiseItemAutoSelectedIfNeed()
        {
            if (!IsAutoSelectNewRecord) return;

            if (Items.Count < 1) return;

            var totalSeconds = (_disabeAutoSelectionFinishTime - DateTime.UtcNow).TotalSeconds;
            // Suppression applies only while the remaining time is between 0 and 60 seconds.
            // Example: after a 30-second disable, the remaining 30 seconds suppress selection.
            // After a 120-second disable, selection still happens for roughly the first 60 seconds
            // and is suppressed for the rest.
            if (totalSeconds > 0 && totalSeconds < DisabeAutoSelectionMaxSeconds) return;

            // True marks a selection caused by a newly added item.
            ItemAutoSelected.Invoke(Items.First(), true);
        }
    }
}
