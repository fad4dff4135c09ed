/*
 * Opens and drives the face database window, with one presenter per analyst id. GetService caches
 * presenters in a static map, so calls for the same analyst return the same instance and reuse its
 * window. The four record and database methods all go through ShowModalInternal. If a window is
 * already open, it is activated and the request is forwarded to the existing FaceDatabaseVm;
 * otherwise a new view model, view and window are built, wired together and shown without
 * blocking. FaceDatabaseModified from the view model is raised again to this presenter's callers.
 */
using System;
using System.Collections.Concurrent;
using Gardalor;
using FaceRecognition.Client.Common;
using FaceRecognition.Events;
using GUISDK.Controls;
using GUISDK.Helpers;
using GUISDK.Styles;
using Localization;

namespace FaceRecognition.Client.FaceDatabase
{
    internal partial class FaceDatabasePresenter : IFaceDatabasePresenter
    {
        /// <summary>
        /// Keyed by analyst id; GetOrAdd creates a presenter only when none is stored for that id.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, IFaceDatabasePresenter> AnalystByServiceMap = new ConcurrentDictionary<Guid, IFaceDatabasePresenter>();
        private readonly IPluginClientToolSet _pluginToolSet;
        private readonly Guid _faceAnalystId;
        private readonly IFaceDatabaseRemoteProvider _faceDatabaseRemoteProvider;
        /// <summary>
        /// Record id of the current request, where Guid.Empty stands for no specific record.
        /// </summary>
        private Guid _recordIdOrDefault;
        /// <summary>
        /// While set, requests are forwarded to the open window's view model instead of building a
        /// new window.
        /// </summary>
        private McStyledWindow _activeOrDefault;
        private FaceDatabaseVm _faceDatabaseVm;

        public event Action FaceDatabaseModified;
        public event Action FaceDatabaseClosed;

        public static IFaceDatabasePresenter GetService(IPluginClientToolSet pluginToolSet, Guid faceAnalystId, IFaceDatabaseRemoteProvider faceDatabaseRemoteProvider)
        {
            // Under concurrent calls the factory may run more than once, but GetOrAdd stores and
            // returns a single presenter for the id.
            return AnalystByServiceMap.GetOrAdd(faceAnalystId,guid=>new FaceDatabasePresenter(pluginToolSet, faceAnalystId, faceDatabaseRemoteProvider));
        }
        private FaceDatabasePresenter(IPluginClientToolSet pluginToolSet, Guid faceAnalystId, IFaceDatabaseRemoteProvider faceDatabaseRemoteProvider)
        {
            _pluginToolSet = pluginToolSet;
            _faceAnalystId = faceAnalystId;
            _faceDatabaseRemoteProvider = faceDatabaseRemoteProvider;
        }

        public void AddNewRecord(Guid recordId, System.Windows.Media.Imaging.BitmapFrame faceBitmap, FaceDetectedNotifyEvent faceEvent)
        {
            // isNewRecord is true, so the view model opens the record editor with a new record for
            // this id, photo and event.
            ShowModalInternal(true, recordId, faceBitmap, faceEvent);
        }

        public void UpdateRecord(System.Windows.Media.Imaging.BitmapFrame faceBitmap, FaceDetectedNotifyEvent faceEvent)
        {
            // With a photo present, the photo and event go to
            // PreparePhotoForAddingForSelectedRecord, and the record id is not used.
            ShowModalInternal(false, Guid.Empty, faceBitmap, faceEvent);
        }

        public void ShowFaceDatabase()
        {
            // No photo and Guid.Empty lead to PrepareDatabaseToEditingRecord with an empty id.
            ShowModalInternal(false, Guid.Empty, null);
        }

        public void SelectRecord(Guid recordId)
        {
            ShowModalInternal(false, recordId, null);
        }

        private void ShowModalInternal(bool isNewRecord, Guid recordIdOrDefault,System.Windows.Media.Imaging.BitmapFrame faceBitmapOrDefault, FaceDetectedNotifyEvent faceEvent = null)
        {
            _recordIdOrDefault = recordIdOrDefault;
            try
            {
                // A window from an earlier call is reused: it is activated and gets the same
                // three-way dispatch as a new window below.
                if (_activeOrDefault != null)
                {
                    _activeOrDefault?.Activate();
                    if (isNewRecord)
                    {
                        _faceDatabaseVm.OpenRecordEditorWithNewRecordAsync(_recordIdOrDefault, faceBitmapOrDefault, faceEvent);
                    }
                    else
                    {
                        if(faceBitmapOrDefault == null)
                            _faceDatabaseVm.PrepareDatabaseToEditingRecord(_recordIdOrDefault);
                        else
                        {
                            _faceDatabaseVm.PreparePhotoForAddingForSelectedRecord(faceBitmapOrDefault, faceEvent);
                        }
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                // A failure while forwarding is only logged. Execution then falls through to build
                // a new window, which replaces the references in _activeOrDefault and
                // _faceDatabaseVm.
                LogManager.LogException(e, "FaceDatabaseWindowCreator->" + nameof(AddNewRecord));
            }

            var faceDataBaseVm = new FaceDatabaseVm(_faceDatabaseRemoteProvider, _pluginToolSet, _faceAnalystId);
            var faceDatabaseView = new FaceDatabaseView()
            {
                DataContext = faceDataBaseVm
            };
            faceDataBaseVm.ShowErrorInfo += faceDatabaseView.ShowErrorInfo;
            if (isNewRecord)
            {
                faceDataBaseVm.OpenRecordEditorWithNewRecordAsync(_recordIdOrDefault, faceBitmapOrDefault, faceEvent);
            }
            else
            {
                if (faceBitmapOrDefault == null)
                    faceDataBaseVm.PrepareDatabaseToEditingRecord(_recordIdOrDefault);
                else
                {
                    faceDataBaseVm.PreparePhotoForAddingForSelectedRecord(faceBitmapOrDefault, faceEvent);
                }
            }
            faceDataBaseVm.FaceDatabaseModified += () => { FaceDatabaseModified?.Invoke(); };
            var header = Strings.FaceRecognitionPlugin.Catalog.DataBase;
            // One specific analyst id defined in FaceUtils gets its own window title.
            if (_faceAnalystId == FaceUtils.CognitecAnalystId)
            {
                header = Strings.FaceRecognitionPlugin.Catalog.DataBaseCognitec;
            }
            var wnd = new McStyledWindow()
            {
                MinWidth = 800,
                MinHeight = 600,
                Width = 1024,
                Height = 700,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                Content = faceDatabaseView,
                Title = header,
                Owner = AncestorHelper.FindActiveWindow()
            };
            // Minimizing is switched off through the style's attached property.
            wnd.SetValue(WindowStyleDependencyObject.MinimizeEnabledProperty, false);
                        
            // Opening the groups editor shows the window's back button with a second header, and
            // pressing back closes the groups editor again.
            faceDatabaseView.ActivateGroupsEditor += () => wnd.ShowBackButtonWithSecondHeader(Strings.FaceRecognitionPlugin.Catalog.GroupsEditing);
            // A close request from the view model closes the window, which in turn raises Closed
            // and runs WndOnClosed.
            faceDataBaseVm.FaceDatabaseClosed += () => wnd.Close();
            wnd.Closed += WndOnClosed;
            wnd.Back += () => faceDatabaseView.CloseGroupsEditor();
            // Stored before Show, so later requests find this window and forward to its view
            // model.
            _activeOrDefault = wnd;
            _faceDatabaseVm = faceDataBaseVm;
            // Show, not ShowDialog, so this call returns at once and the owner window stays
            // usable.
            wnd.Show();
        }
    }
}
