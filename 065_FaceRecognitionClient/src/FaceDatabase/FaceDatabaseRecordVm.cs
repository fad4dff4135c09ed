/*
 * View model for one face database record, holding editable name fields, group membership and the
 * list of face photos (patterns). Name edits and group or photo changes go through
 * NotifyRecordUpdated, which re-raises every derived property (full name, groups text and brush,
 * photo list, portrait). Photos load lazily: the first read of Photo with no patterns starts
 * FillFacePatterns against the remote provider and returns null, and the portrait appears when the
 * load raises Photo again. Group checkboxes live in GroupsItems and reach the underlying record
 * only through UpdateGroupsInRecord.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Gardalor.GUI;
using FaceRecognition.Client.Common;
using FaceRecognition.Common;
using FaceRecognition.Events;
using GUISDK;
using GUISDK.Helpers;
using Microsoft.Win32;

// ReSharper disable TooManyDeclarations
// ReSharper disable VirtualMemberNeverOverriden.Global
// ReSharper disable UnusedMember.Local

namespace FaceRecognition.Client.FaceDatabase
{
    internal class FaceDatabaseRecordVm : BaseViewModel
    {
        public Guid Id { get; set; }

        private FaceRecord _faceRecord;

        private readonly ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm> _groupsItems = new ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm>();
        private readonly ComboWithCheckBoxesItems<FacePhotoVm> _facePhotos = new ComboWithCheckBoxesItems<FacePhotoVm>();
        /// <summary>
        /// True only while the constructor sets the initial field values, so those setters do not
        /// read Photo and start a load.
        /// </summary>
        private readonly bool _isInitializing;
        private FacePatterns _facePatterns = new FacePatterns();

        public FacePatterns FacePatterns
        {
            get { return _facePatterns; }
            private set { _facePatterns = value; }
        }

        private readonly List<FaceGroup> _allGroups;
        private readonly IFaceDatabaseRemoteProvider _provider;
        /// <summary>
        /// Set while a pattern load is in flight, so repeated Photo reads start only one load. It
        /// is cleared when the load ends, whether it succeeds or fails.
        /// </summary>
        private bool _isLoadingStarted;

        public System.Windows.Input.ICommand AddPhotosCommand
        {
            get { return NotifyPropertyGet(() => AddPhotosCommand); }
            set { NotifyPropertySet(() => AddPhotosCommand, value); }
        }

        public ComboWithCheckBoxesItems<FacePhotoVm> FacePhotos
        {
            get
            {
                // Rebuilt from FacePatterns on every read, with new photo view models each time,
                // so the list mirrors the pattern array.
                _facePhotos.Clear();

                var faceCatalogPhotoVms = FacePatterns.Array.Select(facePattern =>
                {
                    return new FacePhotoVm(facePattern.CompressedPhoto);
                });

                foreach (var faceCatalogPhotoVm in faceCatalogPhotoVms)
                {
                    faceCatalogPhotoVm.OnMarkedToRemove += FacePhotoOnMarkedToRemove;
                    _facePhotos.Add(faceCatalogPhotoVm);
                }

                //последняя фотка (текущая) не должна быть доступна для редактирования
                if (_facePhotos.Count == 1)
                {
                    _facePhotos.First().CanDelete = false;
                }

                return _facePhotos;
            }
        }


        public string FirstName
        {
            get { return NotifyPropertyGet(() => FirstName); }
            set
            {
                NotifyPropertySet(() => FirstName, value);
                NotifyRecordUpdated();
            }
        }

        public string SecondName
        {
            get { return NotifyPropertyGet(() => SecondName); }
            set
            {
                NotifyPropertySet(() => SecondName, value);
                NotifyRecordUpdated();
            }
        }

        public string Patronymic
        {
            get { return NotifyPropertyGet(() => Patronymic); }
            set
            {
                NotifyPropertySet(() => Patronymic, value);
                NotifyRecordUpdated();
            }
        }

        public string AdditionalInfo
        {
            get { return NotifyPropertyGet(() => AdditionalInfo); }
            set { NotifyPropertySet(() => AdditionalInfo, value); }
        }

        public ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm> GroupsItems
        {
            get
            {
                // Built once from all groups, each checked if the record currently contains it.
                // Later reads reuse the same items, so checkbox changes persist in them.
                if (!_groupsItems.Any())
                {
                    foreach (var group in _allGroups)
                    {
                        _groupsItems.Add(new FaceGroupComboWithCheckBoxesVm(group, _faceRecord.Groups.Contains(group), BrushColorIntConverterHelper.GetColorFromInt(group.Color)));
                    }
                }
                return _groupsItems;
            }
        }

        public DrawingBrush GroupsBrush
        {
            get
            {
                // Groups are taken in _allGroups order, not record order. Two groups give two
                // side-by-side strips of equal width; no groups give an empty brush.
                var groups = _allGroups.Where(faceCatalogGroup => _faceRecord.Groups.Contains(faceCatalogGroup)).ToList();
                if (groups.Any())
                {
                    return BrushColorIntConverterHelper.GetBrushFromColor(groups.Select(faceGroup => BrushColorIntConverterHelper.GetColorFromInt(faceGroup.Color)).ToList());
                }
                return new DrawingBrush();
            }
        }

        public string UserFullName
        {
            get
            {
                var fullName = string.Empty;
                // Parts are joined with single spaces even when some are empty: last name "Smith",
                // first name "John" and no patronymic give "Smith John " with a trailing space. If
                // all three are empty, the result is an empty string.
                if (!string.IsNullOrEmpty(SecondName) || !string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(Patronymic))
                {
                    fullName = $"{SecondName} {FirstName} {Patronymic}";
                }

                return fullName;
            }
        }

        public System.Windows.Media.Imaging.BitmapFrame Photo
        {
            get
            {
                // When a finished load leaves no patterns, the flag has been cleared, so the next
                // read starts another load.
                if (!_isLoadingStarted && !FacePatterns.Array.Any())
                {
                    _isLoadingStarted = true;
                    FillFacePatterns();
                    return null;
                }

                // Once patterns exist, returns the decompressed portrait chosen by FacePatterns.
                return FacePatterns.Array.Count > 0 ? FacePatterns.GetPortrait().GetDecompressedImage() : null;
            }
        }

        public string GroupsStr
        {
            get
            {
                var groupsStr = string.Empty;
                // Group names in _allGroups order, joined with ", ", e.g. "Staff, Visitors". The
                // string is empty when the record holds none of the known groups.
                foreach (var faceGroup in _allGroups.Where(faceCatalogGroup => _faceRecord.Groups.Contains(faceCatalogGroup)))
                {
                    if (!string.IsNullOrEmpty(groupsStr))
                    {
                        groupsStr += ", ";
                    }

                    groupsStr += faceGroup.Name;
                }
                return groupsStr;
            }
        }

        public System.Windows.Input.ICommand DoubleClickCommand
        {
            private get { return NotifyPropertyGet(() => DoubleClickCommand); }
            set { NotifyPropertySet(() => DoubleClickCommand, value); }
        }


        public FaceDatabaseRecordVm(IFaceDatabaseRemoteProvider provider, FaceRecord faceRecord, List<FaceGroup> allGroups)
        {
            // These fields must be set before any property, because each name setter below calls
            // NotifyRecordUpdated. That method reads GroupsItems, GroupsBrush and GroupsStr, which
            // need _allGroups and _faceRecord.
            _allGroups = allGroups;
            _provider = provider;
            _faceRecord = faceRecord;
            _isInitializing = true;
            Id = faceRecord.Id;
            FirstName = faceRecord.FirstName;
            SecondName = faceRecord.LastName;
            Patronymic = faceRecord.Patronymic;
            AdditionalInfo = faceRecord.AdditionalInfo;

            AddPhotosCommand = new RelayCommand(AddPhotos);
            _isInitializing = false;
        }

        public FaceRecord GetRecord()
        {
            return new FaceRecord
            {
                Id = Id,
                FirstName = FirstName,
                LastName = SecondName,
                Patronymic = Patronymic,
                AdditionalInfo = AdditionalInfo,
                Groups = _allGroups.Where(faceCatalogGroup => _faceRecord.Groups.Contains(faceCatalogGroup)).ToList(),
            };
        }

        /// <summary>
        /// Copies the record fields and builds new FacePattern objects from the same photo, frame
        /// and index values, so adding or removing patterns on the copy leaves this list unchanged.
        /// The copy's groups come from the record's groups, not from unsaved checkbox changes.
        /// </summary>
        public FaceDatabaseRecordVm GetCopy()
        {
            var record = GetRecord();
            var faceDatabaseRecordVm = new FaceDatabaseRecordVm(_provider, record, _allGroups);

            var facePatterns = new FacePatterns() { Array = new List<FacePattern>() };
            foreach (var facePattern in FacePatterns.Array)
            {
                facePatterns.Array.Add(new FacePattern(facePattern.CompressedPhoto, facePattern.CompressedFrame, facePattern.BinaryIndex));
            }

            faceDatabaseRecordVm.FacePatterns = facePatterns;

            return faceDatabaseRecordVm;
        }

        public void FillRecordFromAnother(FaceDatabaseRecordVm item)
        {
            // _faceRecord is replaced first because the setters below trigger NotifyRecordUpdated,
            // which reads its groups.
            _faceRecord = item.GetRecord();
            Id = _faceRecord.Id;
            SecondName = _faceRecord.LastName;
            Patronymic = _faceRecord.Patronymic;
            FirstName = _faceRecord.FirstName;
            AdditionalInfo = _faceRecord.AdditionalInfo;

            // The other item's FacePatterns is assigned directly, not rebuilt pattern by pattern
            // as GetCopy does.
            FacePatterns = item.FacePatterns;

            // Every checkbox is cleared first, so groups unchecked in the other item end up
            // unchecked here. Selections are then copied by group id, skipping groups this item
            // does not list.
            foreach (var group in GroupsItems)
            {
                group.IsSelected = false;
            }

            foreach (var group in item.GroupsItems)
            {
                if (GroupsItems.Any(a => a.Group.Id == group.Group.Id))
                {
                    GroupsItems.First(a => a.Group.Id == group.Group.Id).IsSelected = @group.IsSelected;
                }
            }
            NotifyRecordUpdated();
        }


        public void UpdateGroupsInRecord()
        {
            // Rebuilds the record's groups from the checked items. A checked group is added only
            // if a group with its id is still in _allGroups and is not already present, so deleted
            // groups are dropped and none is added twice.
            _faceRecord.Groups.Clear();
            foreach (var groupItem in GroupsItems.Where(gr => gr.IsSelected))
            {
// ReSharper disable once LoopCanBePartlyConvertedToQuery
                
                //отображаем только группы, которые еще существуют в каталоге групп, т.е. не были удалены
                foreach (var faceGroup in _allGroups.Where(faceGroup => faceGroup.Id == groupItem.Group.Id).ToList().Where(faceGroup => !_faceRecord.Groups.Contains(faceGroup)))
                {
                    _faceRecord.Groups.Add(faceGroup);
                }
            }
            NotifyRecordUpdated();
        }


        public void AddFacePhotoFromFrame(System.Windows.Media.Imaging.BitmapFrame bmp, FaceDetectedNotifyEvent faceEvent = null)
        {
            // The same compressed image serves as both photo and frame. Without an event the
            // pattern gets an empty index; with one, it gets the event's binary index.
            var compresedImage = bmp.GetCompressedImage();
            if (faceEvent == null)
            {
                FacePatterns.Array.Add(new FacePattern(compresedImage, compresedImage, new FaceCompressedIndex()));
            }
            else
            {
                FacePatterns.Array.Add(new FacePattern(compresedImage, compresedImage, new FaceCompressedIndex(faceEvent.BinaryIndex)));
            }
            var facePhotoVm = new FacePhotoVm(compresedImage);
            facePhotoVm.OnMarkedToRemove += FacePhotoOnMarkedToRemove;
            FacePhotos.Add(facePhotoVm);
            NotifyRecordUpdated();
        }

        private void NotifyRecordUpdated()
        {
            // Photo is skipped during construction because reading it may start a remote load.
            if (!_isInitializing)
            {
                NotifyPropertySet(() => Photo, Photo);
            }
            NotifyPropertySet(() => FacePatterns, FacePatterns);
            NotifyPropertySet(() => FacePhotos, FacePhotos);
            NotifyPropertySet(() => GroupsItems, GroupsItems);
            NotifyPropertySet(() => GroupsBrush, GroupsBrush);
            NotifyPropertySet(() => GroupsStr, GroupsStr);
            NotifyPropertySet(() => UserFullName, UserFullName);
        }


        private async void FillFacePatterns()
        {
            try
            {
                // Requests patterns for this record's id only and takes the first entry's value.
                // The current patterns are replaced only when that value is non-null.
                var faceObs = await _provider.GetFacePatternsAsync(new List<Guid> { Id }).ConfigureAwait(true);
                if (faceObs.FirstOrDefault().Value != null)
                {
                    FacePatterns = faceObs.FirstOrDefault().Value;
                }
            }
            catch (Exception)
            {
                // On any failure the patterns stay as they were and no updates are raised.
                // Clearing the flag lets a later Photo read retry.
                _isLoadingStarted = false;
                return;
            }

            NotifyRecordUpdated();
            _isLoadingStarted = false;
        }

        private void AddPhotos(object o)
        {
            // Each frame is added as soon as the user finishes with its file, since
            // TryGetPhotosFromFiles yields lazily.
            foreach (var bmp in FaceUtils.TryGetPhotosFromFiles())
            {
                AddFacePhotoFromFrame(bmp);
            }
        }

        private void FacePhotoOnMarkedToRemove(FacePhotoVm facePhotoVm)
        {
            // TakeWhile counts up to the first pattern whose compressed photo equals the removed
            // photo's data, giving its position. That position is then removed from the array.
            var nomberInArray = FacePatterns.Array.TakeWhile(t => !facePhotoVm.FacePattern.Equals(t.CompressedPhoto)).Count();

            FacePatterns.Array.RemoveAt(nomberInArray);
            FacePhotos.Remove(facePhotoVm);
            NotifyRecordUpdated();
        }
    }
}
