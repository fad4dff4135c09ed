using System;
using System.Windows.Media.Imaging;
using FaceRecognition.Events;

namespace FaceRecognition.Client.FaceDatabase
{
    /// <summary>
    /// The face database window of a face analyst (one for each analyst).
    /// </summary>
    internal interface IFaceDatabasePresenter
    {
        event Action FaceDatabaseModified;

        event Action FaceDatabaseClosed;

        void AddNewRecord(Guid recordId, BitmapFrame faceBitmap, FaceDetectedNotifyEvent faceEvent);

        void UpdateRecord(BitmapFrame faceBitmap, FaceDetectedNotifyEvent faceEvent);

        void ShowFaceDatabase();

        void SelectRecord(Guid recordId);
    }
}
