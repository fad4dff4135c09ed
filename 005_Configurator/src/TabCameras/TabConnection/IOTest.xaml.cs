/*
 * A panel for testing a camera's digital inputs and outputs over a real-time channel. On load it
 * takes its view model from DataContext. It then gets the channel, wires a command processor, an
 * event receiver and its own event queue, requests output capabilities when the device type
 * supports outputs, and starts the IO stream. The queue is given the constructor's synchronization
 * context and NewEventCame as its callback. Input level events recolour the ellipses, and output
 * level events toggle the buttons. A capabilities reply that allows state requests starts polling
 * output states every five seconds. Pressing an output button sends a set-output command for its
 * port. CleanUp detaches the queue and releases the channel.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using Gardalor.GUI;
using Gardalor.IpDevices;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using GUISDK;
using GUISDK.Themes;
using Gardalor;
using CommonTools;

using Configurator.Common;
using Localization;
using System.Globalization;
using Strings = Localization.Strings;

namespace Configurator.TabCameras.TabConnection
{
    /// <summary>
    /// Логика взаимодействия для IOTest.xaml
    /// </summary>
    public partial class IoTest : UserControl, IDisposable
    {
        /// <summary>
        /// Key under which this control's queue is attached to the channel and later detached.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();
        private readonly ChannelEventQueue _queue = new ChannelEventQueue(100);
        private RealTimeCameraChannel _rtChannel;
        /// <summary>
        /// Interval between output-state polls. It is also how long after a poll starts or a button
        /// is pressed that incoming output events are ignored.
        /// </summary>
        private readonly TimeSpan _updateOutputsStatesTimerDelay = TimeSpan.FromSeconds(5);
        private DispatcherTimer _updateOutputsStatesTimer;
        /// <summary>
        /// Output events stamped earlier than this are dropped, so a fresh button press is not
        /// undone by a stale state report. For example, a press at time t sets this to t + 5 s, and
        /// an output event stamped t + 3 s is ignored.
        /// </summary>
        private DateTime _lastTimeOutputsStateTimerStarted;

        private readonly List<Ellipse> _inputIcons = new List<Ellipse>();
        private readonly List<SkinnedButton> _outputButtons = new List<SkinnedButton>();
        /// <summary>
        /// Eight items per row and at most five rows, so there are at most 40 inputs and 40
        /// outputs.
        /// </summary>
        const int MaxInOutPerRow = 8;
        const int MaxRows = 5;
        
        /// <summary>
        /// Last copy of the input levels taken from the channel state. It is replayed onto newly
        /// added rows so they show current levels.
        /// </summary>
        private Dictionary<int, bool> _inputsStates = null;
        /// <summary>
        /// Set by CleanUp so that a repeated call releases nothing twice.
        /// </summary>
        private bool _disposed;

        public IoTest()
        {
            InitializeComponent();
            _queue.SetNotifyData(SynchronizationContext.Current, NewEventCame, false);
            AddRowWithInputs();
            AddRowWithOutputs();
            Loaded += OnLoaded;
        }

       

        /// <summary>
        /// Exceptions raised while cleaning up are logged and not rethrown.
        /// </summary>
        ~IoTest()
        {
            try
            {
                CleanUp();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "~IOAdvanced");
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Without an IoTestVm data context, no channel is opened and the panel stays inert.
            var ioTestVm = DataContext as IoTestVm;
            if (ioTestVm == null)
            {
                return;
            }
            Initialize(ioTestVm.CameraFeaturesSettings, ioTestVm.RtChannelsProvider, ioTestVm.BasicCameraSettingsVm);
        }

        private void AddRowWithInputs()
        {
            // The integer division reaches 5 only at 40 items. For example, 32 icons give 4 and a
            // row is added, while 40 give 5 and the call returns.
            if (_inputIcons.Count / MaxInOutPerRow == MaxRows)
            {
                return;
            }
            var inputsRow = new StackPanel();
            inputsRow.Orientation = Orientation.Horizontal;
            for (int i = 0; i < MaxInOutPerRow; i++)
            {
                var inputStackPanel = new StackPanel();
                var inputIcon = new Ellipse
                                    {
                                        Width = 20, 
                                        Height = 20, 
                                        Fill = StyleDictionary.GrayBrushForListBoxHeader, 
                                        Stroke = StyleDictionary.DisabledGrayBrush, 
                                        StrokeThickness = 1,
                                        ToolTip = Strings.Configurator.IOAdvanced.InputDeactivated,
                                        Margin = new Thickness(5)
                                    };

                var inputNumberTextBlock = new TextBlock
                                               {
                                                   Text = (_inputIcons.Count + 1).ToString(CultureInfo.InvariantCulture),
                                                   HorizontalAlignment = HorizontalAlignment.Center,
                                                   Margin = new Thickness(0, -8, 0, 4)
                                               };
                inputStackPanel.Children.Add(inputIcon);
                inputStackPanel.Children.Add(inputNumberTextBlock);               
                inputsRow.Children.Add(inputStackPanel);
                _inputIcons.Add(inputIcon);
            }

            // ChangeInputState ignores port numbers beyond the icons created so far.
            if (_inputsStates != null)
            {
                foreach (KeyValuePair<int, bool> pair in _inputsStates)
                {
                    ChangeInputState(pair.Key, pair.Value);
                }
            }
            InputsStackPanel.Children.Add(inputsRow);
        }

        private void AddRowWithOutputs()
        {
            if (_outputButtons.Count / MaxInOutPerRow == MaxRows)
            {
                return;
            }
            var outputsRow = new StackPanel();
            outputsRow.Orientation = Orientation.Horizontal;
            for (int i = 0; i < MaxInOutPerRow; i++)
            {
                var outputStackPanel = new StackPanel();
                var outputButton = new SkinnedButton()
                                       {
                                           Cursor = Cursors.Hand,
                                           IsToggable = true,
                                           IsPressed = false,
                                           ToolTip = Strings.Configurator.IOAdvanced.InputDeactivated,
                                           Margin = new Thickness(5),
                                           Width = 20,
                                           Height = 20
                                       };
                var outputNumberTextBlock = new TextBlock
                                                {
                                                    Text = (_outputButtons.Count + 1).ToString(CultureInfo.InvariantCulture),
                                                    HorizontalAlignment = HorizontalAlignment.Center,
                                                    Margin = new Thickness(0, -8, 0, 4)
                                                };
                outputStackPanel.Children.Add(outputButton);
                outputStackPanel.Children.Add(outputNumberTextBlock);               
                // All buttons share one handler, which derives the port from the button's position
                // in _outputButtons.
                outputButton.Pressed += DigitalOutputButton_Pressed;
                outputsRow.Children.Add(outputStackPanel);
                _outputButtons.Add(outputButton);
            }
            OutputsStackPanel.Children.Add(outputsRow);
        }

        private void OnUpdateOutputsStatesTimer(object sender, EventArgs e)
        {
            _rtChannel.ExecCommand(new GetOutputsStatesCommand(), true);
        }

        void CleanUp()
        {
            if (!_disposed)
            {
                if (_rtChannel != null)
                {
                    // The queue is detached before it is disposed, so the channel stops feeding
                    // it.
                    _rtChannel.DetachEventQueue(_id);
                    _queue.Dispose();
                    _rtChannel.Dispose();
                }
                if (_updateOutputsStatesTimer != null)
                {
                    _updateOutputsStatesTimer.Stop();
                }
            }
            // Set even when nothing had to be released.
            _disposed = true;
        }

        public void Dispose()
        {
            CleanUp();
            GC.SuppressFinalize(this);
        }

        private void ChangeInputState(int inputNumber, bool state)
        {
            // Ports are numbered from 1. Numbers outside the created icons, such as 41 when there
            // are 40, are ignored.
            var idx = inputNumber - 1;
            if (idx < 0 || idx >= _inputIcons.Count)
            {
                return;
            }
            Ellipse inputIcon = _inputIcons[idx];
            if (state)
            {
                inputIcon.Fill = StyleDictionary.BlueBrushForMouseOver;
                inputIcon.Stroke = StyleDictionary.BlueBrush;
                inputIcon.ToolTip = Strings.Configurator.IOAdvanced.InputActivated;
            }
            else
            {
                inputIcon.Fill = StyleDictionary.GrayBrushForListBoxHeader;
                inputIcon.Stroke = StyleDictionary.DisabledGrayBrush;
                inputIcon.ToolTip = Strings.Configurator.IOAdvanced.InputDeactivated;
            }
        }

        private void ChangeOutputState(int outputNumber, bool state)
        {
            var idx = outputNumber - 1;
            if (idx < 0 || idx >= _outputButtons.Count)
            {
                return;
            }
            SkinnedButton outputButton = _outputButtons[idx];
            // The handler is detached while the state is applied, so a state reported by the
            // device is not sent back to it as a new set-output command.
            outputButton.Pressed -= DigitalOutputButton_Pressed;
            outputButton.IsToggled = state;
            outputButton.Pressed += DigitalOutputButton_Pressed;
        }

        private void Initialize(IChannelCameraFeaturesSettings chDef, IRtChannelsProvider rtChannelsProvider,
                                BasicCameraSettingsVm basicCameraSettingsVm)
        {
            // Only CameraFeaturesSettings carries the SecChannel used to open the channel. Any
            // other settings leave the panel inactive.
            var ipCh = chDef as CameraFeaturesSettings;
            if (ipCh == null)
            {
                return;
            }
            var oldRtChannel = _rtChannel;
            _rtChannel = RealTimeCameraChannelCreator.CreateRtChannel(rtChannelsProvider, ipCh.SecChannel);
            // The provider hands back the same live channel while the camera is unchanged; only a
            // replaced one is released.
            if (oldRtChannel != null)
            {
                // The old channel is detached in every case, so re-initialising on the same
                // channel does not attach the queue twice under _id.
                oldRtChannel.DetachEventQueue(_id);
                if (oldRtChannel != _rtChannel)
                {
                    oldRtChannel.Dispose();
                }
            }
            // The preview's channel has a device-command processor only once a test view gave it one.
            var commandProcessor = _rtChannel.CommandProcessor as ServerCommandProcessor ?? new ServerCommandProcessor(_rtChannel);
            // Stored back so a reused channel keeps the same processor on later loads.
            _rtChannel.CommandProcessor = commandProcessor;
            Gardalor.IpDevices.IO.IDigitalOutputsController controller = _rtChannel.CameraService.GetDigitalOutputsController();
            commandProcessor.IpDeviceCommandsService.SetDigitalOutputsController(controller);
            _rtChannel.EventReceiver = new ServerEventReceiver(Guid.NewGuid());
            // The commands service and the channel share one event receiver.
            commandProcessor.IpDeviceCommandsService.EventReceiver = _rtChannel.EventReceiver;
            _rtChannel.EventReceiver.Start();
            _rtChannel.StartEventsProcessing();

            // Attached under _id after event processing has started. CleanUp detaches it under the
            // same key.
            _rtChannel.AttachEventQueue(_id, _queue);

            // Checks the device type's capability flags for digital outputs. The reply is handled
            // in NewEventCame.
            DevType_Capabilities deviceCapabilities = CameraServiceFactory.GetInstance().DeviceTypes[basicCameraSettingsVm.DevTypeId].Capabilities;
            if ((deviceCapabilities & DevType_Capabilities.SupportsDigitalOutputs) != 0)
            {
                _rtChannel.ExecCommand(new GetCapabilitiesDigitalOutputCommand(), true);
            }
            _rtChannel.CameraService.StartStream(ChannelStreamTypes.IO);
        }

        private void NewEventCame(Object status)
        {
            // Each notification takes one event from the queue. An empty queue yields null and
            // nothing changes.
            CoreEvent ev = _queue.Dequeue();
            if (ev == null)
            {
                return;
            }
            var inputSignalLevelChangedEvent = ev.RawEvent as DeviceInputSignalLevelChangedEvent;
            if (inputSignalLevelChangedEvent != null)
            {
                // A full copy is kept so rows added later can be brought up to date.
                _inputsStates = ev.ChannelState.GetInputStatesCopy();
                ChangeInputState(inputSignalLevelChangedEvent.PortId, inputSignalLevelChangedEvent.PortValue);
                return;
            }
            var outputSignalLevelChangedEvent = ev.RawEvent as DeviceOutputSignalLevelChangedEvent;
            if (outputSignalLevelChangedEvent != null)
            {
                // Events older than the guard time are ignored, so a pending press or poll wins.
                if (outputSignalLevelChangedEvent.EventTime > _lastTimeOutputsStateTimerStarted)
                {
                    ChangeOutputState(outputSignalLevelChangedEvent.PortId, outputSignalLevelChangedEvent.PortValue);
                }
            }
            else
            {
                var digitalOutputsCapabilitiesEvent = ev.RawEvent as DigitalOutputsCapabilitiesEvent;
                if (digitalOutputsCapabilitiesEvent == null)
                {
                    return;
                }
                if (digitalOutputsCapabilitiesEvent.Capabilities.OutputsStatesRequestSupported)
                {
                    _rtChannel.ExecCommand(new GetOutputsStatesCommand(), true);
                    // The guard is pushed five seconds ahead, so output events are ignored until
                    // then.
                    _lastTimeOutputsStateTimerStarted = DateTime.UtcNow + _updateOutputsStatesTimerDelay;

                    if (_updateOutputsStatesTimer == null)
                    {
                        _updateOutputsStatesTimer = new DispatcherTimer(_updateOutputsStatesTimerDelay,
                                                                        SDKCommon.DefaultPluginDispatcherPriority,
                                                                        OnUpdateOutputsStatesTimer,
                                                                        Application.Current.Dispatcher);
                    }
                    // Stop followed by Start restarts the full interval, even when the timer was
                    // already running.
                    _updateOutputsStatesTimer.Stop();
                    _updateOutputsStatesTimer.Start();
                }
            }
        }

        private void DigitalOutputButton_Pressed(object sender, EventArgs e)
        {
            var button = (SkinnedButton) sender;
            button.ToolTip = button.IsToggled ? Strings.Configurator.IOAdvanced.InputActivated : Strings.Configurator.IOAdvanced.InputDeactivated;
            // A press pushes the guard forward and restarts the timer, so the next poll comes at
            // least five seconds later.
            if (_updateOutputsStatesTimer != null)
            {
                _updateOutputsStatesTimer.Stop();
                _lastTimeOutputsStateTimerStarted = DateTime.UtcNow + _updateOutputsStatesTimerDelay;
                _updateOutputsStatesTimer.Start();
            }
            // Ports are 1-based positions in _outputButtons, so the tenth button, at index 9,
            // drives port 10.
            int portNumber = _outputButtons.IndexOf(button) + 1;
            int portValue = button.IsToggled ? 1 : 0;
            var command = new SetDigitalOutputCommand(portNumber, portValue);
            // Before Initialize has run, the button toggles locally but no command is sent.
            if (_rtChannel == null)
            {
                return;
            }
            _rtChannel.ExecCommand(command, true);           
        }

        private void AddInputs(object sender, RoutedEventArgs e)
        {
            AddRowWithInputs();
        }

        private void AddOutputs(object sender, RoutedEventArgs e)
        {
            AddRowWithOutputs();
        }
    }
}
