/*
 * View model for one face card, built from a face detection event and an optional catalog record.
 * It exposes bindable text, group colors, alarm state and a cropped face photo. The constructor
 * fills name, groups and extra info from the record, then starts a photo download that sets Photo
 * and IsArchiveFrameEnabled later. Setting FacePanelAdditionalInfoTypes rebuilds VisibleTableInfo,
 * and TooltipText builds a multi-line tooltip from whichever fields are set. CompareTo orders
 * cards newest first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gardalor;
using FaceRecognition;
using FaceRecognition.Client;
using FaceRecognition.Client.Common;
using FaceRecognition.Client.Report;
using FaceRecognition.Common;
using FaceRecognition.Events;
using GUISDK;
using GUISDK.Helpers;
using Localization;

namespace FaceRecognition.Client.Visualizing
{
    // ReSharper disable once InconsistentNaming
    internal class FaceViewerPanelItemVm : BaseViewModel
    {
        private readonly IFaceContext _faceContext;
        /// <summary>
        /// Height passed to the photo lookup; 0 when the caller gives none.
        /// </summary>
        private readonly double _itemHeight;

        /// <summary>
        /// Converts the stored event time for display. A value whose Kind is Local is returned
        /// unchanged, and Unspecified is treated as UTC.
        /// </summary>
        public DateTime DateTimeLocal
        {
            get { return DateTime.ToLocalTime(); }
        }

        public DateTime DateTime { get; }

        public FaceDetectedNotifyEvent Event { get; }
        public Guid Id { get; }
        public Guid ChannelId { get; }

        public bool ShowAdditionalInfo
        {
            get { return NotifyPropertyGet(() => ShowAdditionalInfo); }
            set { NotifyPropertySet(() => ShowAdditionalInfo, value); }
        }

        public double AdditionalInfoWidth
        {
            get { return NotifyPropertyGet(() => AdditionalInfoWidth); }
            set { NotifyPropertySet(() => AdditionalInfoWidth, value); }
        }

        public double ItemWidth
        {
            get { return NotifyPropertyGet(() => ItemWidth); }
            set { NotifyPropertySet(() => ItemWidth, value); }
        }

        public double ItemHeight
        {
            get { return NotifyPropertyGet(() => ItemHeight); }
            set { NotifyPropertySet(() => ItemHeight, value); }
        }

        public string VisibleTableInfo
        {
            get { return NotifyPropertyGet(() => VisibleTableInfo); }
            set { NotifyPropertySet(() => VisibleTableInfo, value); }
        }

        /// <summary>
        /// Write-only: only the resulting VisibleTableInfo string is kept, not the mode. It reads
        /// UserFullName and DateTime, which the constructor has already set when this is assigned
        /// in an object initializer, as FaceViewerPanelController does.
        /// </summary>
        public FacePanelAdditionalInfoTypes FacePanelAdditionalInfoTypes
        {
            set { SetFaceAdditionalInfoType(value); }
        }

        /// <summary>
        /// Built on every read, without caching. The time block is always present; the alarm, name,
        /// groups and additional info blocks follow only when set. Example: a non-alarm card with a
        /// name and no groups gives the time block, then the name block.
        /// </summary>
        public string TooltipText
        {
            get
            {
                var tooltipStr = string.Format("{0}:\n\t{1};", Strings.FaceRecognitionPlugin.Reports.Time,
                    DateTimeLocal);

                if (IsAlarm)
                {
                    tooltipStr += string.Format("\n{0}", Strings.FaceRecognitionPlugin.Reports.IsAlarmTooltip);
                }

                if (!string.IsNullOrEmpty(UserFullName))
                {
                    tooltipStr += string.Format("\n{0}:\n\t{1}", Strings.FaceRecognitionPlugin.Reports.FullName,
                        UserFullName);
                }
                if (!string.IsNullOrEmpty(GroupsStr))
                {
                    tooltipStr += string.Format("\n{0}:\n\t{1}", Strings.FaceRecognitionPlugin.Reports.Groups,
                        GroupsStr);
                }
                if (!string.IsNullOrEmpty(AdditionalInfo))
                {
                    tooltipStr += string.Format("\n{0}:\n\t{1}", Strings.FaceRecognitionPlugin.Reports.AdditionalInfo,
                        AdditionalInfo);
                }

                return tooltipStr;
            }
        }

        public string UserFullName
        {
            get { return NotifyPropertyGet(() => UserFullName); }
            set { NotifyPropertySet(() => UserFullName, value); }
        }

        public DrawingBrush GroupsBrush
        {
            get { return NotifyPropertyGet(() => GroupsBrush); }
            set { NotifyPropertySet(() => GroupsBrush, value); }
        }

        public bool HasInCatalog
        {
            get { return NotifyPropertyGet(() => HasInCatalog); }
            set { NotifyPropertySet(() => HasInCatalog, value); }
        }

        public bool IsEditCatalogDisabled
        {
            get { return NotifyPropertyGet(() => IsEditCatalogDisabled); }
            set { NotifyPropertySet(() => IsEditCatalogDisabled, value); }
        }

        public string ChannelName
        {
            get { return NotifyPropertyGet(() => ChannelName); }
            set { NotifyPropertySet(() => ChannelName, value); }
        }

        public string GroupsStr
        {
            get { return NotifyPropertyGet(() => GroupsStr); }
            set { NotifyPropertySet(() => GroupsStr, value); }
        }

        public string AdditionalInfo
        {
            get { return NotifyPropertyGet(() => AdditionalInfo); }
            set { NotifyPropertySet(() => AdditionalInfo, value); }
        }

        public BitmapFrame Photo
        {
            get { return NotifyPropertyGet(() => Photo); }
            set { NotifyPropertySet(() => Photo, value); }
        }
        
        public bool IsAlarm
        {
            get { return NotifyPropertyGet(() => IsAlarm); }
            set { NotifyPropertySet(() => IsAlarm, value); }
        }

        public ICommand DoubleClickCommand
        {
            get { return NotifyPropertyGet(() => DoubleClickCommand); }
            set { NotifyPropertySet(() => DoubleClickCommand, value); }
        }

        public bool IsArchiveFrameEnabled
        {
            get { return NotifyPropertyGet(() => IsArchiveFrameEnabled); }
            set { NotifyPropertySet(() => IsArchiveFrameEnabled, value); }
        }


        public FaceViewerPanelItemVm(FaceDetectedNotifyEvent rawEvent, string channelName, 
            FaceRecord nullableRecord, Guid channelId, IFaceContext faceContext, bool isAlarm, double itemHeight = 0)
        {
            _faceContext = faceContext;
            _itemHeight = itemHeight;

            IsAlarm = isAlarm;
            Event = rawEvent;
            ChannelId = channelId;
            Id = rawEvent.FaceId;
            var groupsStr = String.Empty;
          

            // Without a record, name, groups, brush and additional info stay unset and
            // HasInCatalog is false.
            if (null != nullableRecord)
            {
                // Each group's integer color is converted, and the colors are combined into one
                // brush for the card.
                var groupColors = nullableRecord.Groups.Select(group =>
                    BrushColorIntConverterHelper.GetColorFromInt(group.Color)).ToList();

                GroupsBrush = BrushColorIntConverterHelper.GetBrushFromColor(groupColors);

                // Joins group names with ", ": groups A and B give "A, B". An empty first name
                // adds no separator, because the check looks at the string built so far.
                foreach (var faceGroup in nullableRecord.Groups)
                {
                    if (!string.IsNullOrEmpty(groupsStr))
                    {
                        groupsStr += ", ";
                    }
                    groupsStr += faceGroup.Name;
                }
                GroupsStr = groupsStr;

                // A name is shown if any of the three parts is set, in the order first name,
                // patronymic, last name. Missing parts leave spaces: only LastName "X" gives "
                // X".
                if (!string.IsNullOrEmpty(nullableRecord.FirstName)
                    || !string.IsNullOrEmpty(nullableRecord.LastName)
                    || !string.IsNullOrEmpty(nullableRecord.Patronymic))
                {
                    UserFullName = string.Format("{0} {1} {2}", nullableRecord.FirstName, nullableRecord.Patronymic,
                        nullableRecord.LastName);
                }

                AdditionalInfo = nullableRecord.AdditionalInfo;
            }

            // Set before DownloadFaceImageAsync, which reads DateTime for the photo lookup.
            DateTime = rawEvent.EventTime;
            HasInCatalog = nullableRecord != null;
            // Editing is disabled when the tool set denies client access to editing analyst
            // plugins.
            IsEditCatalogDisabled = !_faceContext.PluginToolSet.CanAccessEditingAnalystPluginsInClient;
            ChannelName = channelName;
            // Not awaited: the constructor returns before the photo arrives, and Photo and
            // IsArchiveFrameEnabled are assigned later through their setters.
            DownloadFaceImageAsync();
        }

        /// <summary>
        /// True only when the other item is a FaceReportRecordVm with the same DateTime and Id.
        /// </summary>
        public bool Equals(IScrollableListViewItem newScrollableListViewItem)
        {
            var item = newScrollableListViewItem as FaceReportRecordVm;

            return item != null && DateTime == item.DateTime && Id == item.Id;
        }

        /// <summary>
        /// Negated comparisons give descending order: a newer DateTime sorts before an older one.
        /// Equal times fall back to descending ordinal order of the Id strings. A null or
        /// non-IScrollableListViewItem argument returns -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var item = obj as IScrollableListViewItem;

            if (null == item)
            {
                return -1;
            }

            var dateTimesCompareResult = -this.DateTime.CompareTo(item.DateTime);

            if (0 != dateTimesCompareResult)
            {
                return dateTimesCompareResult;
            }

            return -string.Compare(Id.ToString(), (item as FaceReportRecordVm).Id.ToString(), StringComparison.Ordinal);
        }

        private async void DownloadFaceImageAsync()
        {
            try
            {
                // The event's face box is passed as is. FaceViewerPhizController multiplies the
                // same fields by canvas size, treating them as fractions of the frame.
                var thumbRect = new CropRect(Event.FaceLeft, Event.FaceTop, Event.FaceWidth, Event.FaceHeight);

                var photoAndType = await _faceContext.FindCroppedPhotoAsync(ChannelId, DateTime, thumbRect, false, _itemHeight);

                IsArchiveFrameEnabled = photoAndType.IsArchiveFrame;
                Photo = photoAndType.BitmapFrame;
            }
            catch (Exception ex)
            {
                // Any failure is logged and leaves Photo unset. The method is async void, so
                // nothing else sees the exception.
                LogManager.LogException(ex, "Ошибка. Лицо выходит за границы кадра.");
            }
        }

        /// <summary>
        /// Builds VisibleTableInfo from the local time and name; an enum value not listed leaves it
        /// unchanged. Example: with a long time pattern of HH:mm:ss, AllInfo at 14:05:09 with name
        /// N gives "14:05:09, N". OwnerInfo without a name gives an empty string.
        /// </summary>
        private void SetFaceAdditionalInfoType(FacePanelAdditionalInfoTypes value)
        {
            switch (value)
            {
                case FacePanelAdditionalInfoTypes.TimeInfo:
                {
                    var viewPanelReportAdditionalInfoStr = string.Empty;

                    viewPanelReportAdditionalInfoStr += string.Format("{0}", DateTimeLocal.ToString("T"));

                    VisibleTableInfo = viewPanelReportAdditionalInfoStr;
                    break;
                }
                case FacePanelAdditionalInfoTypes.OwnerInfo:
                {
                    var viewPanelReportAdditionalInfoStr = string.Empty;

                    if (!string.IsNullOrEmpty(UserFullName))
                    {
                        viewPanelReportAdditionalInfoStr += UserFullName;
                    }
                    VisibleTableInfo = viewPanelReportAdditionalInfoStr;
                    break;
                }
                case FacePanelAdditionalInfoTypes.AllInfo:
                {
                    var viewPanelReportAdditionalInfoStr = string.Empty;

                    viewPanelReportAdditionalInfoStr += string.Format("{0}", DateTimeLocal.ToString("T"));

                    if (!string.IsNullOrEmpty(UserFullName))
                    {
                        viewPanelReportAdditionalInfoStr += string.Format(", {0}", UserFullName);
                    }
                    VisibleTableInfo = viewPanelReportAdditionalInfoStr;
                    break;
                }
            }
        }
    }
}
