/*
 * Holds the shared face data model and a helper that turns user filters into an archive query.
 * GetQueryOptions reads the name parts and the selected groups, matches each FaceRecord's Groups
 * against the selection through FilterByGroup, and adds comparisons on numbered fields of a
 * RawQueryOptions. FaceGroup and FaceRecord compare by Id, and ImageCompressed24Bit compares byte
 * by byte. FacePatterns picks its portrait by index, and FacePattern fills in a missing photo
 * after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

using Gardalor.Archiving;

using FaceRecognition.Events;

namespace FaceRecognition.Common
{
    public class QueryOptionsHelper
    {
        /// <summary>
        /// selectedGroups must not be null; allFaceRecords is read only when at least one group is
        /// selected. Each non-empty name part becomes a Like match wrapped in % on its own field
        /// (2, 3, 4), and null or empty parts add nothing.
        /// </summary>
        public static RawQueryOptions GetQueryOptions(List<FaceGroup> selectedGroups,
            string lastName, string firstName, string patronymic, List<FaceRecord> allFaceRecords)
        {
            var filterMode = selectedGroups.Count > 0;
            var queryOption = new RawQueryOptions();

            var lastNameIsNotEmpty = string.IsNullOrEmpty(lastName) == false;
            var firstNameIsNotEmpty = string.IsNullOrEmpty(firstName) == false;
            var patronymicIsNotEmpty = string.IsNullOrEmpty(patronymic) == false;
            
            if (lastNameIsNotEmpty)
            {
                queryOption.AddComparison(2, ArchiveDbDataComparisonTypes.Like, $"%{lastName}%");
            }
            if (firstNameIsNotEmpty)
            {
                queryOption.AddComparison(3, ArchiveDbDataComparisonTypes.Like, $"%{firstName}%");
            }
            if (patronymicIsNotEmpty)
            {
                queryOption.AddComparison(4, ArchiveDbDataComparisonTypes.Like, $"%{patronymic}%");
            }
            
            // Collects the distinct ids of records that share a group with the selection.
            // List<object>.Contains compares the boxed Guids by value, so duplicate ids are
            // skipped.
            if (filterMode)
            {
                List<object> orComparisonFaceId = new List<object>();

                foreach (FaceRecord person in allFaceRecords)
                {
                    if (FilterByGroup(person.Groups, selectedGroups) && !orComparisonFaceId.Contains(person.Id))
                    {
                        orComparisonFaceId.Add(person.Id);
                    }
                }

                // Captured before the list may be refilled below.
                bool startFilter = orComparisonFaceId.Any();
                
                // When no record is in a selected group, every record's id is collected so each
                // can be excluded instead. Example: group G is selected and records A and B belong
                // only to other groups, so the ids become [A, B] and both get NotEqual.
                if (!orComparisonFaceId.Any())
                {
                    foreach (var faceRecord in allFaceRecords)
                    {
                        if (!orComparisonFaceId.Contains(faceRecord.Id))
                        {
                            orComparisonFaceId.Add(faceRecord.Id);
                        }
                    }
                }

                // Parallel lists with field index 0 and one mode per id: all Equal when records
                // matched, all NotEqual otherwise.
                List<int> arrayFieldIndexs = new List<int>();
                List<ArchiveDbDataComparisonTypes> comparisonModes = new List<ArchiveDbDataComparisonTypes>();

                for (int i = 0; i < orComparisonFaceId.Count; i++)
                {
                    arrayFieldIndexs.Add(0);
                    comparisonModes.Add(startFilter ? ArchiveDbDataComparisonTypes.Equal : ArchiveDbDataComparisonTypes.NotEqual);
                }

                // Is false only when allFaceRecords is empty, and then no id comparison is added.
                if (orComparisonFaceId.Any())
                {
                    if (startFilter)
                    {
                        // Matched ids go in one call with all three lists. For example, ids [A, C]
                        // give fields [0, 0] and modes [Equal, Equal]. Excluded ids are instead
                        // added one call each.
                        queryOption.AddComparison(arrayFieldIndexs, comparisonModes, orComparisonFaceId);
                    }
                    else
                    {
                        for (int i = 0; i < arrayFieldIndexs.Count; i++)
                        {
                            queryOption.AddComparison(arrayFieldIndexs[i], comparisonModes[i], orComparisonFaceId[i]);
                        }
                    }
                }
            }

            // Field 1 must equal true; this comparison is added in every case.
            queryOption.AddComparison(1, ArchiveDbDataComparisonTypes.Equal, true);
            return queryOption;
        }

        /// <summary>
        /// Returns true at the first group whose Id appears in the selection. groups must not be
        /// null, and an empty list on either side gives false.
        /// </summary>
        private static bool FilterByGroup(IEnumerable<FaceGroup> groups, IReadOnlyCollection<FaceGroup> settGroups)
        {
            foreach (FaceGroup faceGroup in groups)
            {
                foreach (FaceGroup selectedItem in settGroups)
                {
                    if (selectedItem.Id == faceGroup.Id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Identity is the Id alone; Name, Color and Intercept are ignored. Only
    /// IEquatable&lt;FaceGroup&gt; is implemented, so code using
    /// EqualityComparer&lt;FaceGroup&gt;.Default, such as LINQ SequenceEqual, compares by Id, while
    /// Equals(object) still compares references.
    /// </summary>
    [Serializable]
    public class FaceGroup : IEquatable<FaceGroup>
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int Color { get; set; }
        public bool Intercept { get; set; }

        public FaceGroup(Guid id, string name, int color, bool intercept = false)
        {
            Id = id;
			Name = name;
            Color = color;
            Intercept = intercept;
        }

        public bool Equals(FaceGroup other)
        {
            if (other == null)
            {
                return false;
            }

            return Id == other.Id;
        }
    }

    /// <summary>
    /// Wraps the index bytes; as a struct, its default value has null Bytes.
    /// </summary>
    [Serializable]
    public struct FaceCompressedIndex
    {
        public readonly byte[] Bytes;

        public FaceCompressedIndex(byte[] bytes)
        {
            Bytes = bytes;
        }
    }

    [Serializable]
    public class FaceRecordBinaryData
    {
        private readonly Guid _recordId;
        public Guid RecordId => _recordId;

        private readonly ImageCompressed24Bit _faceImage;
        public ImageCompressed24Bit FaceImage => _faceImage;

        private readonly FaceCompressedIndex _faceCompressedIndex;
        public FaceCompressedIndex FaceCompressedIndex => _faceCompressedIndex;

        public FaceRecordBinaryData(Guid recordId, ImageCompressed24Bit faceImage, FaceCompressedIndex faceCompressedIndex)
        {
            _recordId = recordId;
            _faceImage = faceImage;
            _faceCompressedIndex = faceCompressedIndex;
        }
    }

    [Serializable]
    public class FaceRecord
    {
        public Guid Id { get; set; }
        public int UserId { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Patronymic { get; set; }
        public List<FaceGroup> Groups { get; set; }
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// Each new record gets a fresh Guid, empty strings and an empty group list, so none of
        /// these start null.
        /// </summary>
        public FaceRecord()
        {
            Id = Guid.NewGuid();
            LastName = string.Empty;
            FirstName = string.Empty;
            Patronymic = string.Empty;
            Groups = new List<FaceGroup>();
            AdditionalInfo = string.Empty;
        }

        /// <summary>
        /// Records with matching Ids are equal. Any other object falls back to reference equality,
        /// which is false because it cannot be this record.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj is FaceRecord faceRecord)
            {
                return Id == faceRecord.Id;
            }

            return base.Equals(obj);
        }
        
        /// <summary>
        /// Returns 0 for every record, which stays consistent with the Id-based Equals even if Id
        /// changes through its setter.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }

    [Serializable]
    public class ImageCompressed24Bit : IEquatable<ImageCompressed24Bit>
    {
        public byte[] Data;

        public ImageCompressed24Bit() { }

        public ImageCompressed24Bit(byte[] data)
        {
            Data = data;
        }

        /// <summary>
        /// Equal when the lengths and all bytes match. A null other yields a null length, which
        /// differs, so the result is false. Data must be non-null on both sides.
        /// </summary>
        public bool Equals(ImageCompressed24Bit other)
        {
            if (other?.Data.Length != Data.Length)
            {
                return false;
            }

            for (int i = 0; i < Data.Length; i++)
            {
                if (Data[i] != other.Data[i])
                {
                    return false;
                }
            }

            return true;
        }
    }

    [Serializable]
    public class FacePatterns
    {
        /// <summary>
        /// Selects which pattern's photo is the portrait. GetPortrait throws
        /// ArgumentOutOfRangeException when the index falls outside Array, including when Array is
        /// empty.
        /// </summary>
        public int PortraitIndex = 0;

        public ImageCompressed24Bit GetPortrait()
        {
            return Array[PortraitIndex].CompressedPhoto;
        }

        public List<FacePattern> Array = new List<FacePattern>();
    }

    [Serializable]
    public class FacePattern
    {
        public ImageCompressed24Bit CompressedPhoto;
        public ImageCompressed24Bit CompressedFrame;
        public FaceCompressedIndex BinaryIndex;

        public FacePattern(ImageCompressed24Bit photo, ImageCompressed24Bit frame, FaceCompressedIndex binaryIndex)
        {
            CompressedPhoto = photo;
            CompressedFrame = frame;
            BinaryIndex = binaryIndex;
        }

        /// <summary>
        /// Runs after deserialization: a pattern that arrives without a photo takes its frame as
        /// the photo.
        /// </summary>
        [OnDeserialized()]
        void OnDeserializedMethod(StreamingContext context)
        {
            if (CompressedPhoto == null)
            {
                CompressedPhoto = CompressedFrame;
            }
        }
    }
}
