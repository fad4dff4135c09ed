/*
 * Defines the serializable event for a detected face. It carries the face id, whether the face was
 * identified, the name parts, groups and extra text, the face rectangle and the index bytes.
 * Attributes on the class and on each field number the fields 0 to 11, give localized name keys,
 * and tag fields for ONVIF and HTTP API use. Text is stored as char arrays behind string
 * properties, and the constructor builds the Comment from the name parts.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor.RealTimeFrameProviding;
using FaceRecognition.Common;

namespace FaceRecognition.Events
{
    // ReSharper disable InconsistentNaming
    [Serializable]
    [Guid("427F1CC3-2C2F-4F50-8865-56AE99C3610D")]
    [EventIsUsedInOnvif("tns1:VideoAnalytics/FaceDetected", "apkbg:Analytics/FaceDetected")]
    [EventSaveable(EventSaveMode.SpecialAndUnifiedLog, "FaceIdentified", EventGenerationFrequency.Low)]
    [EventLocalizedName("FaceRecognitionPlugin.EventMainName")]
    [EventIsUsedInHttpApi]
    public class FaceDetectedNotifyEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(0, false)]
        public Guid FaceId;

        [EventFieldSaveableOrScenariesUsable(1, false)]
        [EventFieldLocalizedName("FaceRecognitionPlugin.IsIdentified")]
        [EventFieldIsUsedInOnvif]
        [EventFieldIsUsedInHttpApi]
        public bool IsIdentified;

        /// <summary>
        /// The string lives in a char array. The setter turns null into a null array, and the
        /// getter's new string(char[]) turns a null array into an empty string, so a null name
        /// reads back as empty. The four text fields below work the same way.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(2, true)]
        [EventFieldLocalizedName("FaceRecognitionPlugin.lastName")]
        [EventFieldIsUsedInOnvif]
        [EventFieldIsUsedInHttpApi]
        private char[] lastName;
        public string LastName
        {
            set => lastName = value?.ToCharArray();
            get => new string(lastName);
        }

        [EventFieldSaveableOrScenariesUsable(3, true)]
        [EventFieldLocalizedName("FaceRecognitionPlugin.firstName")]
        [EventFieldIsUsedInOnvif]
        [EventFieldIsUsedInHttpApi]
        private char[] firstName;
        public string FirstName
        {
            set => firstName = value?.ToCharArray();
            get => new string(firstName);
        }


        /// <summary>
        /// Unlike the two name fields above, this field and the two below have only the HTTP API
        /// tag, not the ONVIF one.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(4, true)]
        [EventFieldLocalizedName("FaceRecognitionPlugin.patronymic")]
        [EventFieldIsUsedInHttpApi]
        private char[] patronymic;
        public string Patronymic
        {
            set => patronymic = value?.ToCharArray();
            get => new string(patronymic);
        }

        [EventFieldSaveableOrScenariesUsable(5, true)]
        [EventFieldLocalizedName("FaceRecognitionPlugin.groups")]
        [EventFieldIsUsedInHttpApi]
        private char[] groups;
        public string Groups
        {
            set => groups = value?.ToCharArray();
            get => new string(groups);
        }

        [EventFieldSaveableOrScenariesUsable(6, true)]
        [EventFieldLocalizedName("FaceRecognitionPlugin.additionalInfo")]
        [EventFieldIsUsedInHttpApi]
        private char[] additionalInfo;
        /// <summary>
        /// The constructor never sets this, so it reads as an empty string until assigned.
        /// </summary>
        public string AdditionalInfo
        {
            set => additionalInfo = value?.ToCharArray();
            get => new string(additionalInfo);
        }


        /// <summary>
        /// The face rectangle is kept as four doubles copied from the Rect given to the
        /// constructor.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(7, false)]
        public double FaceLeft;

        [EventFieldSaveableOrScenariesUsable(8, false)]
        public double FaceTop;

        [EventFieldSaveableOrScenariesUsable(9, false)]
        public double FaceWidth;

        [EventFieldSaveableOrScenariesUsable(10, false)]
        public double FaceHeight;

        [EventFieldSaveableOrScenariesUsable(11, false)]
        public byte[] BinaryIndex;

        /// <summary>
        /// Sets EventTime and the fields. faceIndex is stored as the caller's array, not a copy.
        /// </summary>
        public FaceDetectedNotifyEvent(DateTime timestamp, Guid faceId, bool isIdent, string lastName, string firstName,
            string patronymic, string groups, Rect faceLocation, byte[] faceIndex)
        {
            EventTime = timestamp;

            FaceId = faceId;
            LastName = lastName;
            FirstName = firstName;
            Patronymic = patronymic;
            Groups = groups;
            IsIdentified = isIdent;

            FaceLeft = faceLocation.X;
            FaceTop = faceLocation.Y;
            FaceWidth = faceLocation.Width;
            FaceHeight = faceLocation.Height;

            BinaryIndex = faceIndex;

            // Builds Comment from the non-empty name parts in last, first, patronymic order,
            // joined by single spaces. For example, when Comment starts empty, an empty last name
            // with first X and patronymic Y gives "X Y". If all three parts are empty, Comment is
            // left unchanged.
            if (!string.IsNullOrEmpty(lastName))
            {
                Comment = lastName;
            }

            if (!string.IsNullOrEmpty(firstName))
            {
                if (string.IsNullOrEmpty(Comment))
                {
                    Comment = firstName;
                }
                else
                {
                    Comment = $"{Comment} {firstName}";
                }
            }

            if (!string.IsNullOrEmpty(patronymic))
            {
                if (string.IsNullOrEmpty(Comment))
                {
                    Comment = patronymic;
                }
                else
                {
                    Comment = $"{Comment} {patronymic}";
                }
            }
        }
    }
}
