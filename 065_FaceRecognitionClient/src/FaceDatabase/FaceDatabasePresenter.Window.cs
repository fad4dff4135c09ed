using System;

namespace FaceRecognition.Client.FaceDatabase
{
    internal partial class FaceDatabasePresenter
    {
        /// <summary>The window is gone: the next call opens a new one.</summary>
        private void WndOnClosed(object sender, EventArgs e)
        {
            _activeOrDefault = null;
            _faceDatabaseVm = null;
            FaceDatabaseClosed?.Invoke();
        }
    }
}
