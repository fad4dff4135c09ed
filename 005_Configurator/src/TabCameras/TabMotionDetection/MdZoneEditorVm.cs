/*
 * Backs a dialog for editing the motion-detection zones of one channel. The constructor wraps each
 * zone from the channel settings in a MotionDetectorZoneVm for ZoneList and keeps a serialized
 * clone of the zones, which TryProcessCancel re-adds after clearing the settings. Adding and
 * deleting change both the channel settings and ZoneList, and each is followed by
 * UpdateMenuActions. Size and map edits are written to the settings entry whose ZoneId matches the
 * selected or current zone.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK;
using GUISDK.GuiEngine;
using Localization;
using Strings = Localization.Strings;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCameras.TabMotionDetection
{
    [View(typeof(MdZoneEditor))]
    class MdZoneEditorVm : ViewModelWithOkCancelOptions
    {
        private readonly IChannelMotionDetectionSettings _channelMotionDetectionSettings;
        private readonly IChannelsConfigReader _channelsConfigReader;
        /// <summary>
        /// Snapshot of the zones as they were when the editor opened; it is the only source
        /// TryProcessCancel uses to restore them.
        /// </summary>
        private readonly System.Collections.Generic.IEnumerable<MDZoneDef> _originZoneList;

        public MdZoneEditorVm(IChannelMotionDetectionSettings channelMotionDetectionSettings, IChannelsConfigReader channelsConfigReader, string title) : base(title)
        {
            _channelMotionDetectionSettings = channelMotionDetectionSettings;
            _channelsConfigReader = channelsConfigReader;
            AddNewZoneCommand = new RelayCommand(AddNewZone);

            var zoneListFromChannel = channelMotionDetectionSettings.Zones.Select(zone => new MotionDetectorZoneVm(zone));
            ZoneList = new ObservableCollection<MotionDetectorZoneVm>(zoneListFromChannel);

            _originZoneList = channelMotionDetectionSettings.Zones.CloneByXmlSerialization();

            // Runs once at construction so that a lone initial zone cannot be deleted and every
            // wrapper already reports deletions to this editor.
            UpdateMenuActions();
        }

        public ObservableCollection<MotionDetectorZoneVm> ZoneList { get; }

        public ICommand AddNewZoneCommand { get; }

        public ZoneBase CurrentZone
        {
            get => NotifyPropertyGet(() => CurrentZone);
            set => NotifyPropertySet(() => CurrentZone, value);
        }

        public int SelectedIndex
        {
            get => NotifyPropertyGet(() => SelectedIndex);
            set => NotifyPropertySet(() => SelectedIndex, value);
        }

        public StreamTypes AnalyseStreamType { get; set; }

        /// <summary>
        /// Each read builds a new init-params object: AltStream picks the alternate stream rotation
        /// mode, and any other stream type falls back to the main stream.
        /// </summary>
        public VideoViewerInitParams ViewerInitParams
        {
            get
            {
                if (AnalyseStreamType == StreamTypes.AltStream)
                {
                    return new AltConfiguratorRtViewerInitParams(_channelsConfigReader, _channelMotionDetectionSettings.ChannelGeneralSettings.AltStreamRotationMode);
                }

                return new MainConfiguratorRtViewerInitParams(_channelsConfigReader,
                    _channelMotionDetectionSettings.ChannelGeneralSettings.MainStreamRotationMode);
            }
        }

        public Guid ChannelId => _channelMotionDetectionSettings.ChannelGeneralSettings.Id;

        /// <summary>
        /// Null clears the selection. Otherwise a new ZoneBase is built from the id, map and name,
        /// so map edits on CurrentZone reach the settings only through NotifyZoneChanged.
        /// </summary>
        public void SetCurrentZone(MDZoneDef newCurrentZone)
        {
            if (newCurrentZone == null)
            {
                CurrentZone = null;
                return;
            }

            CurrentZone = new ZoneBase
            {
                Id = newCurrentZone.ZoneId,
                Map = newCurrentZone.Map,
                Name = newCurrentZone.Name
            };
        }

        /// <summary>
        /// Writes the new minimum size to the selected wrapper's zone and to the settings zone with
        /// the same ZoneId. It returns quietly if SelectedIndex is out of range or no settings zone
        /// matches.
        /// </summary>
        public void OnObjectSizeChanged(Size newSize)
        {
            var currentZone = GetSelectedZone();
            if (currentZone == null)
            {
                return;
            }

            var motionDetectorZone = currentZone.Zone;

            motionDetectorZone.MinObjWidth = (float)newSize.Width;
            motionDetectorZone.MinObjHeight = (float)newSize.Height;

            var zone = _channelMotionDetectionSettings.Zones.FirstOrDefault(zoneDef => zoneDef.ZoneId == motionDetectorZone.ZoneId);
            if (zone == null)
            {
                return;
            }

            zone.MinObjWidth = (float)newSize.Width;
            zone.MinObjHeight = (float)newSize.Height;
        }

        /// <summary>
        /// Expects CurrentZone to have been set to a non-null zone through SetCurrentZone. It
        /// copies that zone's map into the settings zone with the same Id.
        /// </summary>
        public void NotifyZoneChanged()
        {
            var zoneByCurrentVm = _channelMotionDetectionSettings.Zones.FirstOrDefault(def => def.ZoneId == CurrentZone.Id);
            if (zoneByCurrentVm != null)
            {
                zoneByCurrentVm.Map = CurrentZone.Map;
            }
        }

        /// <summary>
        /// Centres a minimum-size rectangle in normalized coordinates. For example, MinObjWidth 0.2
        /// and MinObjHeight 0.1 give Rect(0.4, 0.45, 0.2, 0.1). The lookup indexes the settings
        /// zones by SelectedIndex, so it relies on them being in the same order as ZoneList. An
        /// out-of-range index yields Rect.Empty.
        /// </summary>
        public Rect GetInitialRectForSelectRegion()
        {
            var motionDetectorZoneDef = _channelMotionDetectionSettings.Zones.ElementAtOrDefault(SelectedIndex);
            if (motionDetectorZoneDef == null)
            {
                return Rect.Empty;
            }

            return new Rect(0.5 - motionDetectorZoneDef.MinObjWidth / 2, 0.5 - motionDetectorZoneDef.MinObjHeight / 2,
                motionDetectorZoneDef.MinObjWidth, motionDetectorZoneDef.MinObjHeight);
        }

        protected override bool TryProcessCancel()
        {

            // Every zone in the settings is replaced by the snapshot, undoing adds, deletes and
            // in-place edits made in the dialog.
            _channelMotionDetectionSettings.ClearZones();
            foreach (var zoneDef in _originZoneList)
            {
                _channelMotionDetectionSettings.AddZone(zoneDef);
            }

            return base.TryProcessCancel();
        }

        private void UpdateMenuActions()
        {
            // Once only one zone is left, its delete action is disabled, so the list cannot become
            // empty through the menu.
            var isDeleteZoneActionEnabled = (ZoneList.Count > 1);
            foreach (var zone in ZoneList)
            {
                // Unsubscribing first keeps repeated calls from attaching the handler more than
                // once to a wrapper.
                zone.DeleteZoneActionExecuted -= OnDeleteZoneActionExecuted;
                zone.DeleteZoneActionExecuted += OnDeleteZoneActionExecuted;
                zone.IsDeleteActionEnabled = isDeleteZoneActionEnabled;
            }
        }

        private MotionDetectorZoneVm GetSelectedZone()
        {
            // A -1 index, or an index left stale after a deletion, yields null instead of
            // throwing.
            if ((SelectedIndex < 0) || (SelectedIndex >= ZoneList.Count))
                return null;

            return ZoneList[SelectedIndex];
        }

        private void DeleteZone(MotionDetectorZoneVm zoneVm)
        {
            // If the settings have no zone with this id, nothing is removed and the wrapper stays
            // in ZoneList.
            var zone = _channelMotionDetectionSettings.Zones.FirstOrDefault(def => def.ZoneId == zoneVm.Zone.ZoneId);
            if (zone == null)
            {
                return;
            }

            _channelMotionDetectionSettings.RemoveZone(zone);

            zoneVm.DeleteZoneActionExecuted -= OnDeleteZoneActionExecuted;
            ZoneList.Remove(zoneVm);

            UpdateMenuActions();
        }

        private void AddNewZone(object o)
        {
            var newZoneName = GetNewZoneName();
            var newZoneDef = CreateZone(newZoneName);

            _channelMotionDetectionSettings.AddZone(newZoneDef);
            var newZoneVm = new MotionDetectorZoneVm(newZoneDef);
            ZoneList.Add(newZoneVm);
            // Selects the newly appended zone.
            SelectedIndex = ZoneList.Count - 1;

            UpdateMenuActions();
        }

        private string GetNewZoneName()
        {
            // Numbering comes from the current count, so with 2 zones the format gets 3. After
            // deletions, a generated name can repeat an existing one.
            return string.Format(Strings.Configurator.ChannelSettingsEditor.ZoneDefaultName, (ZoneList.Count + 1));
        }

        private MDZoneDef CreateZone(string name)
        {
            var zoneBase = new ZoneBase { Name = name };

            var zoneDef = MDZoneDef.CreateFromZoneBase(zoneBase);

            return zoneDef;
        }

        
        private void OnDeleteZoneActionExecuted(MotionDetectorZoneVm zone)
        {
            DeleteZone(zone);
        }
    }
}
