/*
 * Code-behind for three connection-tab controls, of which only the PTZ one has logic. It tracks
 * its view model through DataContextChanged. On the test action it initializes a motion-detection
 * and PTZ test on the SecChannel of the camera's feature settings, shows it in a modal dialog and
 * disposes it afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Gardalor;
using Gardalor.GUI;
using Configurator.TabCameras.TabMotionDetection;
using GUISDK;
using Localization;
using Strings = Localization.Strings;

// ReSharper disable LocalizableElement
namespace Configurator.TabCameras.TabConnection
{
    public partial class IoSettings : UserControl
    {
        public IoSettings()
        {
            InitializeComponent();
        }
    }

    public partial class PanoramicSettings : UserControl
    {
        public PanoramicSettings()
        {
            InitializeComponent();
        }
    }

    public partial class PtzSettings : UserControl
    {
        PtzSettingsVm _ptzSettingsVm;

        public PtzSettings()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // The as-cast leaves the field null whenever the new DataContext is not a
            // PtzSettingsVm.
            _ptzSettingsVm = args.NewValue as PtzSettingsVm;
        }

        private async void StartTestPtz(object sender, RoutedEventArgs e)
        {
            // Aspect ratio 4:3 handed to the test's Initialize.
            const double ratio = 4.0 / 3;
            var motionDetectionAndPtzTest = new MotionDetectionAndPtzTest(CameraServiceFactory.GetInstance());
            var chFeaturesSettings = _ptzSettingsVm.CameraFeaturesSettings as CameraFeaturesSettings;
            // The handler needs the concrete CameraFeaturesSettings to reach SecChannel, so any
            // other settings type stops it with an exception.
            if (chFeaturesSettings == null)
                throw new GardalorException("expected CameraFeaturesSettings");
            var secChannel = chFeaturesSettings.SecChannel;
            try
            {
                await motionDetectionAndPtzTest.Initialize(secChannel, ratio, _ptzSettingsVm.FrameDecodingService, false);
            }
            catch (Exception exception)
            {
                // A test that fails to start is logged and its window is not opened.
                Log.Error(exception, "Error while starting ptz testing");
                motionDetectionAndPtzTest.Dispose();
                return;
            }
            try
            {
                var dw = new DialogWindow(this, Strings.Configurator.ChannelSettingsEditor.PtzCheckTitle, motionDetectionAndPtzTest);
                // Key presses caught in the dialog's preview phase are forwarded to the test's
                // real-time viewer, so it sees them before other elements of the dialog do.
                dw.PreviewKeyDown += (s, a) => motionDetectionAndPtzTest.RtViewer.OnKeyDown(s, a);
                dw.PreviewKeyUp += (s, a) => motionDetectionAndPtzTest.RtViewer.OnKeyUp(s, a);
                dw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dw.IsCancelButtonVisible = false;
                dw.ShowDialog();
            }
            finally
            {
                // Disposal runs on a thread-pool thread after the dialog closes and has its own
                // catch, since an unhandled exception on a pool thread would end the process.
                System.Threading.ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        motionDetectionAndPtzTest.Dispose();
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception, "Error while dispose ptz testing");
                    }
                });
            }
        }
    }
}
