/*
 * Code-behind for the motion-detection settings control; its one action runs a live
 * motion-detector test in a modal window. It remembers the view model from the latest matching
 * DataContext. On a test request it checks that the channel is configured, gets the raw SecChannel
 * from the concrete general settings, and initialises the test. If initialisation fails, it logs
 * the error and disposes the test. Otherwise it shows the dialog, forwards key presses to the
 * test's viewer, and disposes the test on a pool thread once the dialog closes.
 */
namespace Configurator.TabCameras.TabMotionDetection
{
    using System;
    using Gardalor;
    using Gardalor.GUI;
    using GUISDK;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Threading;

    /// <summary>
    /// Логика взаимодействия для MotionDetectionSettings.xaml
    /// </summary>
    internal partial class MotionDetectionSettings : UserControl
    {
        private MotionDetectionSettingsVm _motionDetectionSettingsVm;

        public MotionDetectionSettings()
        {
            InitializeComponent();
            DataContextChanged+= OnDataContextChanged;
        }

        /// <summary>
        /// A DataContext that is not a MotionDetectionSettingsVm is ignored, so the previously
        /// stored view model stays in use.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var vm = args.NewValue as MotionDetectionSettingsVm;
            if (vm == null)
                return;

            _motionDetectionSettingsVm = vm;
        }

        private async void StartTestMotionDetector(object sender, RoutedEventArgs e)
        {
            if (!_motionDetectionSettingsVm.ChannelMotionDetectionSettings.ChannelGeneralSettings.IsConfigured)
            {
                GUIcommon.ShowInfo(global::Localization.Strings.Configurator.ChannelSettingsEditor.ChannelIsNotConfiguredError);
                return;
            }

            // The test is always initialised for a 4:3 frame, whatever the camera delivers.
            var aspectRatio = 4.0/3.0;
            var mdTest = new MotionDetectionAndPtzTest(CameraServiceFactory.Create());

            var setup =
                _motionDetectionSettingsVm.ChannelMotionDetectionSettings.ChannelGeneralSettings
                    as ChannelGeneralSettings;
            // The SecChannel is reachable only through the concrete ChannelGeneralSettings class.
            // Any other implementation of the interface stops the test with an exception.
            if (setup == null)
                throw new GardalorException("expected ChannelMotionDetectionSettings");

            var channelSettingForCheck = setup.SecChannel;
            try
            {
                await mdTest.Initialize(channelSettingForCheck,
                    aspectRatio,
                    _motionDetectionSettingsVm.FrameDecodingService,
                    true);
            }
            catch (Exception ex)
            {
                // A test that fails to start is logged and its window is not opened.
                Log.Error(ex, "Error while starting motion detector testing");
                mdTest.Dispose();
                return;
            }

            try
            {
                var dialog = new DialogWindow(this, global::Localization.Strings.Configurator.ChannelSettingsEditor.MotionDetectorCheckTitle, mdTest);
                // Key handlers are attached to this dialog only and go away with it.
                dialog.PreviewKeyDown +=
                    new KeyEventHandler((s, a) => { mdTest.RtViewer.OnKeyDown(s, a); });
                dialog.PreviewKeyUp +=
                    new KeyEventHandler((s, a) => { mdTest.RtViewer.OnKeyUp(s, a); });
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dialog.IsCancelButtonVisible = false;
                // ShowDialog blocks until the window closes, so the finally block below runs only
                // after the user has finished with the test.
                dialog.ShowDialog();
            }
            finally
            {
                // Disposal runs on the thread pool so the UI thread does not wait on it. Its
                // exceptions are caught and logged, because an unhandled exception on a pool
                // thread would end the process.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        mdTest.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "");
                    }
                });
            }
        }


    }
}
