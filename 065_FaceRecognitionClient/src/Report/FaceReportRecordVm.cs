/*
 * Holds one row of the face report list: the detected face event, its channel and, when the face
 * was found in the catalog, the person's name, groups and extra info. The constructor fills the
 * bindable properties and then starts loading a cropped face image in the background. When the
 * image arrives, Photo is set, IsFaceImageLoaded becomes true and FaceImageLoaded fires. CompareTo
 * orders rows newest first for the provider's sort, and Equals treats two rows with the same time
 * and face id as the same item.
 */
using Gardalor.GUI;
using FaceRecognition.Client.Common;
using FaceRecognition.Common;
using FaceRecognition.Events;
using GUISDK;
using GUISDK.Helpers;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace FaceRecognition.Client.Report
{
    internal class FaceReportRecordVm : BaseViewModel, IScrollableListViewItem, IComparable
    {
        /// <summary>
        /// Target height passed to the cropped-photo lookup.
        /// </summary>
        private const int ImageHeight = 58;

        
        /// <summary>
        /// Set only after Photo is assigned, so readers can tell whether the image is in place.
        /// </summary>
        public bool IsFaceImageLoaded;

        /// <summary>
        /// Computed on every read from DateTime, which keeps the event's own time unchanged.
        /// </summary>
        public DateTime DateTimeLocal
        {
            get
            {
                return DateTime.ToLocalTime();
            }
        }

        public DateTime DateTime { get; }

        public FaceDetectedNotifyEvent Event { get; }

        public Guid Id { get; }

        public Guid ChannelId { get; }

        public string UserFullName
        {
            get { return NotifyPropertyGet(() => UserFullName); }
            set { NotifyPropertySet(() => UserFullName, value); }
        }

        public bool IsArchiveFrameEnabled
        {
            get { return NotifyPropertyGet(() => IsArchiveFrameEnabled); }
            set { NotifyPropertySet(() => IsArchiveFrameEnabled, value); }
        }

        public System.Windows.Media.DrawingBrush GroupsBrush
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

        public event Action FaceImageLoaded;

        public ICommand DoubleClickCommand
        {
            get { return NotifyPropertyGet(() => DoubleClickCommand); }
            set { NotifyPropertySet(() => DoubleClickCommand, value); }
        }

        private readonly IFaceContext _faceContext;

        /// <summary>
        /// nullableRecord is null for faces missing from the catalog; in that case groups, name and
        /// additional info stay unset and HasInCatalog is false.
        /// </summary>
        public FaceReportRecordVm(FaceDetectedNotifyEvent rawEvent, string channelName, FaceRecord nullableRecord, Guid channelId, IFaceContext faceContext, bool isAlarm)
        {
            _faceContext = faceContext;
            IsAlarm = isAlarm;
            Event = rawEvent;
            ChannelId = channelId;
            Id = rawEvent.FaceId;
            var groupsString = string.Empty;
            IsFaceImageLoaded = false;

            if (nullableRecord != null)
            {
                // One color per group is combined into a single brush for the row.
                var color = nullableRecord.Groups
                    .Select(group => BrushColorIntConverterHelper.GetColorFromInt(@group.Color)).ToList();

                GroupsBrush = BrushColorIntConverterHelper.GetBrushFromColor(color);

                // Group names are joined with ", ", so groups A and B give "A, B".
                foreach (var group in nullableRecord.Groups)
                {
                    if (!string.IsNullOrEmpty(groupsString))
                    {
                        groupsString += ", ";
                    }

                    groupsString += group.Name;
                }

                GroupsStr = groupsString;

                // The name is set only if some part exists, but empty parts still leave their
                // spaces, so a record with only a last name yields it after two spaces.
                if (!string.IsNullOrEmpty(nullableRecord.FirstName) ||
                    !string.IsNullOrEmpty(nullableRecord.LastName) ||
                    !string.IsNullOrEmpty(nullableRecord.Patronymic))
                {
                    UserFullName = $"{nullableRecord.FirstName} {nullableRecord.Patronymic} {nullableRecord.LastName}";
                }

                AdditionalInfo = nullableRecord.AdditionalInfo;
            }

            DateTime = rawEvent.EventTime;
            HasInCatalog = nullableRecord != null;
            // Editing is disabled for users without the toolset's editing permission.
            IsEditCatalogDisabled = !_faceContext.PluginToolSet.CanAccessEditingAnalystPluginsInClient;
            ChannelName = channelName;

            // Started last because the download reads Event, ChannelId and DateTime, which must
            // already be set; it runs without being awaited.
            DownloadFaceImageAsync();
        }

        /// <summary>
        /// Only another FaceReportRecordVm can match.
        /// </summary>
        public bool Equals(IScrollableListViewItem newScrollableListViewItem)
        {
            var newItem = newScrollableListViewItem as FaceReportRecordVm;
            return newItem != null && DateTime == newItem.DateTime && Id == newItem.Id;
        }

        /// <summary>
        /// Negating the comparison puts later times first: 10:05 against 10:00 gives 1, negated to
        /// -1, so 10:05 sorts first. Equal times fall back to the ids' ordinal string order, also
        /// reversed, and an argument that isn't a list item gives -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var scrollableListViewItem = obj as IScrollableListViewItem;

            if (scrollableListViewItem == null) return -1;

            var resultComparisonDateTime = -DateTime.CompareTo(scrollableListViewItem.DateTime);

            return resultComparisonDateTime != 0
                ? resultComparisonDateTime
                : -string.Compare(Id.ToString(), (scrollableListViewItem as FaceReportRecordVm).Id.ToString(), System.StringComparison.Ordinal);
        }

        /// <summary>
        /// Being async void, it must catch every failure here; on failure Photo stays unset and
        /// FaceImageLoaded is not raised.
        /// </summary>
        private async void DownloadFaceImageAsync()
        {
            try
            {
                // The crop rectangle comes from the face bounds stored on the event.
                var featureRect = new CropRect(Event.FaceLeft, Event.FaceTop, Event.FaceWidth, Event.FaceHeight);
                
                BitmapFrameWithType actualBitmap;

                actualBitmap =  await _faceContext.FindCroppedPhotoAsync(ChannelId, DateTime, featureRect, true, ImageHeight);

                // Records whether the photo came from an archive frame.
                IsArchiveFrameEnabled = actualBitmap.IsArchiveFrame;
                Photo = actualBitmap.BitmapFrame;
                IsFaceImageLoaded = true;
                FaceImageLoaded?.Invoke();
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "Ошибка. Лицо выходит за границы кадра.");
            }
        }
    }
}
