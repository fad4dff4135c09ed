/*
 * Holds depth-map display settings for binding and exposes three commands. One command picks a
 * save folder and creates it; the other two forward to callbacks that the owner assigns, to start
 * receiving depth maps or to stop debugging. Each command is created on first read and then
 * reused. A callback left null makes its command do nothing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Windows.Input;
using Gardalor.GUI;
using GUISDK.Helpers;

namespace PeopleCounting3D.Client
{
    class DepthMap_VM : BaseViewModel
    {
        public byte DepthMapOpacity { get; set; }
        public string DepthMapSavePath { get; set; }
        public bool ShouldSaveDepthMap { get; set; }

        public DepthMap_VM()
        {
            // Opacity is a byte, so its range is 0 to 255, and it starts at 180.
            DepthMapOpacity = 180;
        }

        public ICommand PathChangeCommand => _pathChangeCommand ??
                                             (_pathChangeCommand = new RelayCommand(ChangePath));

        private RelayCommand _pathChangeCommand;

        private void ChangePath(object c)
        {
            using (var fsd = new FolderBrowserDialog())
            {
                // Cancelling the dialog leaves DepthMapSavePath unchanged.
                if (fsd.ShowDialog() != DialogResult.OK)
                    return;

                if (fsd.SelectedPath != null)
                {
                    // The folder is created if it is missing before the path is stored, so the
                    // stored path names an existing directory.
                    Directory.CreateDirectory(fsd.SelectedPath);
                }

                DepthMapSavePath = fsd.SelectedPath;
            }
        }

        public bool ShouldShowCutMap { get; set; }

        public ICommand StopDebugCommand => _stopDebugCommand ??
                                (_stopDebugCommand = new RelayCommand(StopDebug));

        private RelayCommand _stopDebugCommand;

        /// <summary>
        /// Public field assigned by the owner; StopDebugCommand only invokes it.
        /// </summary>
        public Action StopDebugCallback;

        private void StopDebug(object c)
        {
            StopDebugCallback?.Invoke();
        }

        public ICommand StartDepthMapRecieveCommand => _startDepthMapCommand ??
                                                       (_startDepthMapCommand = new RelayCommand(StartDepthMapRecieve));

        public Action StartDepthMapReceiveCallback;
        private RelayCommand _startDepthMapCommand;

        private void StartDepthMapRecieve(object c)
        {
            StartDepthMapReceiveCallback?.Invoke();
        }
    }
}
