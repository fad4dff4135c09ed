/*
 * Wraps one stored face image for display. It keeps the compressed pattern, decompresses it into
 * Photo, and provides a command that asks the owner to remove this photo.
 */
using System;
using Gardalor.GUI;
using FaceRecognition.Client.Common;
using FaceRecognition.Common;
using GUISDK.Helpers;

namespace FaceRecognition.Client.FaceDatabase
{
    internal class FacePhotoVm : BaseViewModel
    {
        /// <summary>
        /// Raised with this instance so the owner can tell which photo was marked; the photo does
        /// not remove itself.
        /// </summary>
        public event Action<FacePhotoVm> OnMarkedToRemove;
        public ImageCompressed24Bit FacePattern { get;private set; }
        public System.Windows.Media.Imaging.BitmapFrame Photo
        {
            get { return NotifyPropertyGet(() => Photo); }
            set { NotifyPropertySet(() => Photo, value); }
        }

        public bool CanDelete
        {
            get { return NotifyPropertyGet(() => CanDelete); }
            set { NotifyPropertySet(() => CanDelete, value); }
        }

        public System.Windows.Input.ICommand MarkPhotoToRemoveCommand
        {
            get { return NotifyPropertyGet(() =>MarkPhotoToRemoveCommand); }
            set { NotifyPropertySet(() =>MarkPhotoToRemoveCommand,value); }
        }

        public FacePhotoVm(ImageCompressed24Bit pattern)
        {
            FacePattern = pattern;
            // Decompressed once at construction, so later reads of Photo reuse this frame.
            Photo = pattern.GetDecompressedImage();
            MarkPhotoToRemoveCommand = new RelayCommand(OnMarkToRemove);
            // Deletion is allowed by default, and owners can switch CanDelete off.
            CanDelete = true;
        }

        private void OnMarkToRemove(object o)
        {
            OnMarkedToRemove?.Invoke(this);
        }
    }
}
