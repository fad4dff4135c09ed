/*
 * Holds the options of a scheduled face report: whether only recognized faces are listed, which
 * groups to include, the report period and the output type. Three constructors cover explicit
 * values, defaults taken from GetDefaultSettings, and copying. The equality members treat two
 * settings as equal when their groups match by Id in the same order, their periods are equal and
 * their flags match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.Common;
using FaceRecognition.Common;
using FaceRecognition.Settings;

namespace FaceRecognition.Settings
{
    [Serializable]
    public class FaceRecognitionScheduledReportSettings: IEquatable<IScheduledReportSettings>, IScheduledReportSettings
    {
        #region Fields and properties

        private bool _showOnlyRecognizedFaces;
        public bool ShowOnlyRecognizedFaces
        {
            get => _showOnlyRecognizedFaces;
            set => _showOnlyRecognizedFaces = value;
        }
        
        /// <summary>
        /// The field is readonly, but Groups returns the list itself, so callers can add or remove
        /// groups in place.
        /// </summary>
        private readonly List<FaceGroup> _groups;
        public List<FaceGroup> Groups => _groups;

        private ReportPeriod _reportPeriod;
        public ReportPeriod Period
        {
            get => _reportPeriod;
            set => _reportPeriod = value;
        }
        
        private ScheduledReportType _scheduledReportType;
        public ScheduledReportType ScheduledReportType
        {
            get => _scheduledReportType;
            set => _scheduledReportType = value;
        }
        
        #endregion
        
        /// <summary>
        /// Copies groups into a new list, so later changes to the argument do not reach these
        /// settings. Period stays null and ScheduledReportType keeps its default value.
        /// </summary>
        public FaceRecognitionScheduledReportSettings(bool showOnlyRecognizedFaces, IEnumerable<FaceGroup> groups)
        {
            _showOnlyRecognizedFaces = showOnlyRecognizedFaces;
            _groups = new List<FaceGroup>(groups);
        }

        /// <summary>
        /// Takes its values from a fresh default instance: no groups, the flag off and a null
        /// Period. The group list is not shared with any other instance.
        /// </summary>
        public FaceRecognitionScheduledReportSettings()
        {
            FaceRecognitionScheduledReportSettings defaultSettings = GetDefaultSettings();
            _reportPeriod = defaultSettings.Period;
            _scheduledReportType = defaultSettings.ScheduledReportType;
            _groups = defaultSettings.Groups;
            _showOnlyRecognizedFaces = defaultSettings.ShowOnlyRecognizedFaces;
        }
        
        /// <summary>
        /// Copies groups into a new list and builds a new ReportPeriod from EndTimeUtc and
        /// PeriodLength, so settings.Period must not be null.
        /// </summary>
        public FaceRecognitionScheduledReportSettings(FaceRecognitionScheduledReportSettings settings)
        {
            _showOnlyRecognizedFaces = settings.ShowOnlyRecognizedFaces;
            _groups = new List<FaceGroup>(settings.Groups);
            _reportPeriod = new ReportPeriod(settings.Period.EndTimeUtc, settings.Period.PeriodLength);
            _scheduledReportType = settings.ScheduledReportType;
        }

        #region Equals

        /// <summary>
        /// Only another FaceRecognitionScheduledReportSettings can be equal. Groups are compared in
        /// order through FaceGroup's Id equality, and periods through the static object.Equals,
        /// which treats two null periods as equal.
        /// </summary>
        public bool Equals(IScheduledReportSettings other)
        {
            if (!(other is FaceRecognitionScheduledReportSettings faceRecognitionScheduledReportSettings))
            {
                return false;
            }

            if (ReferenceEquals(this, faceRecognitionScheduledReportSettings))
            {
                return true;
            }

            bool groupsEqual = Groups.SequenceEqual(faceRecognitionScheduledReportSettings.Groups);
            bool periodEqual = Equals(Period, other.Period);
            bool showOnlyRecognizedFacesEqual = ShowOnlyRecognizedFaces == faceRecognitionScheduledReportSettings.ShowOnlyRecognizedFaces;
            return groupsEqual && periodEqual && showOnlyRecognizedFacesEqual;
        }

        public static FaceRecognitionScheduledReportSettings GetDefaultSettings()
        {
            return new FaceRecognitionScheduledReportSettings(false, new List<FaceGroup>());
        }

        /// <summary>
        /// The static object.Equals returns true for two nulls and false for one null; otherwise it
        /// calls the Equals(object) override below.
        /// </summary>
        public static bool operator ==(FaceRecognitionScheduledReportSettings left, FaceRecognitionScheduledReportSettings right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(FaceRecognitionScheduledReportSettings left, FaceRecognitionScheduledReportSettings right)
        {
            return !Equals(left, right);
        }
        #endregion

        /// <summary>
        /// Accepts every combination of values.
        /// </summary>
        public bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Requires exactly the same runtime type. The cast then makes overload resolution call
        /// Equals(IScheduledReportSettings) instead of recursing here.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((FaceRecognitionScheduledReportSettings)obj);
        }

        /// <summary>
        /// Folds the flag, each group's Id hash in list order, the period and the report type
        /// together by repeated multiply-by-397 and XOR. unchecked keeps the products wrapping on
        /// overflow even in a checked build.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = ShowOnlyRecognizedFaces.GetHashCode();
                hashCode = (hashCode * 397) ^ (Groups != null ? Groups.Aggregate(0, (h, g) => (h * 397) ^ (g != null ? g.Id.GetHashCode() : 0)) : 0);
                hashCode = (hashCode * 397) ^ (Period != null ? Period.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)ScheduledReportType;
                return hashCode;
            }
        }
    }
}
