/*
 * Runs motion detection on one channel in test mode and shows the live picture with motion
 * rectangles drawn over it. Initialize sets up the RtViewer and builds a ChannelAnalyser2 marked
 * as test and standalone. It registers a decoding request and feeds the analyser frames from a CPU
 * sync distributor of the frame decoding service. It wires PTZ control when the channel has it,
 * starts the analyser and then creates the mouse input controller asynchronously. Dispose and the
 * finalizer share CleanUp, which releases the analyser, viewer and input objects once.
 */
extern alias ZenraRio;
using ChannelAnalyser2 = ZenraRio::ChannelAnalyser2;
using ImageCreator = ZenraRio::ImageCreator;
using ImageResizer = ZenraRio::ImageResizer;
using PreviewImageBuilder = ZenraRio::PreviewImageBuilder;
using static ZenraRio::FrameDecodingServiceExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigAcquiring;
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using Gardalor.GUI.InputControllers;
using Gardalor.InputControllers;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for MDtest.xaml
    /// </summary>
    public partial class MDtest : UserControl, IDisposable
    {
        #region Поля
        /// <summary>
        /// Created and started by Initialize; null until then.
        /// </summary>
        private ChannelAnalyser2 _analyser;
        /// <summary>
        /// Set after the first CleanUp, so later calls release nothing again.
        /// </summary>
        private bool _disposed;
        private IInputController _inputController;
        private InputControllerEventsReceiver _inputControllerEventsReceiver;
        #endregion

        #region Конструкторы
        public MDtest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exceptions from CleanUp are logged here rather than leaving the finalizer.
        /// </summary>
        ~MDtest()
        {
            try
            {
                this.CleanUp();
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, "~MDtest");
            }
        }
        #endregion

        #region Деструктор
        private void CleanUp()
        {
            if (!_disposed)
            {
                // Skipped if Initialize never ran, since _analyser is only set there.
                if (this._analyser != null)
                {
                    this._analyser.Dispose();
                }
                // Viewer disposal is posted to the UI dispatcher when needed, since CleanUp can
                // run on the finalizer thread.
                GUIcommon.BeginInvokeIfRequired(new Action(() => RtViewer.Dispose()));
                if (_inputControllerEventsReceiver != null)
                {
                    _inputControllerEventsReceiver.Dispose();
                    _inputControllerEventsReceiver = null;
                }
                if (_inputController != null)
                {
                    _inputController.Dispose();
                    _inputController = null;
                }
            }

            _disposed = true;
        }

        public void Dispose()
        {
            this.CleanUp();
            // Finalization is suppressed after explicit disposal, so CleanUp is not started again
            // by the finalizer.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Методы
        public void Initialize(SecChannel chDef, double frameProportion, IFrameDecodingService frameDecodingService)
        {
            RtViewer.Width = 480;
            // Width is fixed at 480 and height follows the frame proportion: 4/3 gives 360, 16/9
            // gives 270.
            RtViewer.Height = RtViewer.Width / frameProportion;
            MdTestRtViewerInitParams initParams = new MdTestRtViewerInitParams();
            RtViewer.Initialize(initParams);
            RTViewerPlayParameters playParams = new RTViewerPlayParameters { IsDrawMotionRects = true, IsDrawSoundLevel = false };
            VideoViewerState state = new VideoViewerState { Config = { PlayParameters = playParams } };
            this.RtViewer.ApplyState(state);
            RtViewerSettings rvSettings = new RtViewerSettings
            {
                DisplayMode = ChannelDisplayModes.ShowMax,
                IsForceDrawMotionRects = true,
                UseContextMenu = chDef.IsPTZ
            };
            RtViewer.ApplySettings(rvSettings);
            RtViewer.ShowSelectedElements(true);
            // From here initParams reads chDef instead of the empty SecChannel it was created
            // with.
            initParams.SetSecChannel(chDef);
            RtViewer.GoToChannel(chDef.Id);
            RealTimeCameraChannel channel = RtViewer.CurChannel;
            // A new receiver with a fresh id is attached to the channel; the analyser below gets
            // the same receiver, cast back to ServerEventReceiver.
            channel.EventReceiver = new ServerEventReceiver(Guid.NewGuid());
            PreviewImageBuilder pluginsToolSet = new PreviewImageBuilder(CommonConfigHolder.EmptyConfigHolder, null, new ImageResizer(), new ImageCreator());
            this._analyser = ChannelAnalyser2.CreateAnalyser(chDef, null, null, null, (ServerEventReceiver)channel.EventReceiver, false, null, pluginsToolSet, new MultiServerConfigReader(CommonConfigHolder.EmptyConfigHolder), new ChannelsConfigReader(CommonConfigHolder.EmptyConfigHolder), null);
            // Test and standalone flags are set before Start at the end of this method.
            this._analyser.Settings.IsTestMode = true;
            this._analyser.Settings.IsStandaloneMode = true;
            ZenraRio::Gardalor.DecodingProviding.DecodingRequest frameProcProps = new ZenraRio::Gardalor.DecodingProviding.DecodingRequest(this._analyser.ChannelId, VideoRequiredTypes.Image, 1)
            { Parameters = { AdditionalDecodingInfo = chDef.GetAdditionalDecodingInfo() } };
            ChannelAnalyser2.RegisterDecodingRequest(frameProcProps, this._analyser.DecodingSink);
            // Main video is analysed unless the channel uses the alternative stream and its
            // analysis stream type is not Main.
            this._analyser.SyncDistributor = (!chDef.UseAlternativeStream || chDef.AnalyseStreamType == StreamTypes.Main)
                ? frameDecodingService.CreateCpuSyncDistributor(channel, ChannelStreamTypes.MainVideo, frameProcProps)
                : frameDecodingService.CreateCpuSyncDistributor(channel, ChannelStreamTypes.AlternativeVideo, frameProcProps);

            // For PTZ channels a command processor and camera service are created only if missing,
            // and the command service shares the channel's event receiver.
            if (chDef.IsPTZ)
            {
                if (channel.CommandProcessor == null)
                {
                    channel.CommandProcessor = new ServerCommandProcessor(channel);
                }

                ((ServerCommandProcessor)channel.CommandProcessor).IpDeviceCommandsService.EventReceiver = channel.EventReceiver;
                if (channel.CameraService == null)
                {
                    channel.CameraService = CameraServiceFactory.GetInstance().ConstructCameraService(chDef);
                }

                var selector = channel.CameraService.GetPtzController();
                ((ServerCommandProcessor)channel.CommandProcessor).IpDeviceCommandsService.SetPtzController(selector, chDef.PTZTours, chDef.MainStreamRotationMode, chDef.AltStreamRotationMode);
            }

            // The analyser starts only after its decoding sink and distributor are in place.
            this._analyser.Start();
            this.InitializeInputController();
        }
        
        /// <summary>
        /// Runs after Initialize without being awaited. Exactly one ObjectsMouseInputController
        /// must be among the created controllers, or Single throws; the others are disposed at
        /// once. Only configuration validation errors are caught and logged.
        /// </summary>
        private async void InitializeInputController()
        {
            try
            {
                System.Collections.Generic.List<IInputController> inputControllers = await InputControllerFactory.CreateControllers(new InputControllerFactorySettings(RtViewer));
                _inputController = inputControllers.Single(controller => controller is ObjectsMouseInputController);
                foreach (IInputController inputController in inputControllers.Where(controller => controller != _inputController))
                {
                    inputController.Dispose();
                }

                _inputController.StartListen();
                // The events receiver is created after listening starts and links the kept
                // controller to RtViewer.
                _inputControllerEventsReceiver = new InputControllerEventsReceiver(_inputController, RtViewer);
            }
            catch (ConfigurationValidationException configException)
            {
                Logger.LogError(configException.ToString());
            }
        }
        #endregion
    }
}
