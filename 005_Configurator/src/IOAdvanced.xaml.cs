/*
 * Shows a channel's digital inputs as status icons and its digital outputs as toggle buttons, in
 * rows of eight up to five rows each, and keeps them in step with the device. Initialize wires the
 * real-time channel to a command processor and event receiver and attaches _queue under _id.
 * Events then reach NewEventCame through the synchronization context captured in the constructor.
 * Input events repaint icons, output events repaint buttons, and a capabilities event starts a
 * five-second poll for output states. Pressing a button sends a set-output command and holds off
 * incoming output events for one poll period. Dispose or the finalizer detaches the queue and
 * stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Gardalor;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using Strings = Localization.Strings.Configurator.IOAdvanced;
using Point = System.Windows.Point;

namespace Configurator
{
    public partial class IOAdvanced : IDisposable
    {
        /// <summary>
        /// Key used both to attach _queue in Initialize and to detach it in CleanUp.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();
        private Gardalor.RealTimeFrameProviding.RealTimeCameraChannel _rtChannel;
        private readonly ChannelEventQueue _queue = new ChannelEventQueue(100, false);
        private readonly TimeSpan _updateOutputsStatesTimerDelay = TimeSpan.FromSeconds(OutputsStatesUpdatePeriodSec);
        private DispatcherTimer _updateOutputsStatesTimer;
        /// <summary>
        /// Despite its name, this holds the moment one poll period after the timer was last
        /// restarted: a restart at 12:00:00 stores 12:00:05. NewEventCame drops output events
        /// stamped at or before it. It stays DateTime.MinValue until then, so every output event is
        /// applied before the first capabilities event or press.
        /// </summary>
        private DateTime _lastTimeOutputsStateTimerStarted;
        private readonly BitmapImage _deactivatedIcon = new BitmapImage(new Uri("pack://application:,,,/Images/circle_gray.png"));
        private readonly BitmapImage _activatedIcon = new BitmapImage(new Uri("pack://application:,,,/Images/circle_green.ico"));
        private readonly List<Image> _inputIcons = new List<Image>();
        private readonly List<SkinnedButton> _outputButtons = new List<SkinnedButton>();
        /// <summary>
        /// Latest copy of all input states from the channel, replayed when a new input row is
        /// added; null until the first input event.
        /// </summary>
        private Dictionary<int, bool> _inputsStates;

        private const int OutputsStatesUpdatePeriodSec = 5;
        /// <summary>
        /// Rows hold eight ports each and at most five rows are added, which caps inputs and
        /// outputs at 40 apiece.
        /// </summary>
        private const int MaxInOutPerRow = 8;
        private const int MaxRows = 5;

        public IOAdvanced()
        {
            InitializeComponent();

            // Registers NewEventCame as the new-event callback, together with the synchronization
            // context of the thread building the control.
            _queue.SetNotifyData(System.Threading.SynchronizationContext.Current, NewEventCame, false);

            // One row of each kind is shown at start; the Add buttons append more.
            AddRowWithInputs();
            AddRowWithOutputs();
        }

        /// <summary>
        /// Runs CleanUp when Dispose was never called; any exception is reported and swallowed so
        /// it cannot escape the finalizer.
        /// </summary>
        ~IOAdvanced()
        {
            try
            {
                CleanUp();
            }
            catch (Exception exc)
            {
                exc.ReportAndEatException("~IOAdvanced");
            }
        }

        private void AddRowWithInputs()
        {
            // Rows are always added eight at a time, so the count is a multiple of eight; with 40
            // icons, 40 / 8 == 5 and no row is added.
            if (_inputIcons.Count / MaxInOutPerRow == MaxRows)
                return;
            var mainSp = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < MaxInOutPerRow; i++)
            {
                var sp = new StackPanel();
                var statusIco = new Image { Source = _deactivatedIcon, ToolTip = Strings.InputDeactivated, Width = 32, Height = 32 };
                // Labels continue the 1-based numbering, so the second row reads 9 to 16, matching
                // the port numbers ChangeInputState takes.
                var digit = new TextBlock() { Text = (_inputIcons.Count + 1).ToString(CultureInfo.InvariantCulture), HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, -8, 0, 4) };
                sp.Children.Add(statusIco);
                sp.Children.Add(digit);
                mainSp.Children.Add(sp);
                _inputIcons.Add(statusIco);
            }

            // New icons start deactivated, so the cached states are replayed; ports with no icon
            // are skipped by ChangeInputState.
            if (_inputsStates != null)
                foreach (var state in _inputsStates)
                    ChangeInputState(state.Key, state.Value);

            InputsStackPanel.Children.Add(mainSp);
        }

        private void AddRowWithOutputs()
        {
            if (_outputButtons.Count / MaxInOutPerRow == MaxRows)
                return;
            var mainSp = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < MaxInOutPerRow; i++)
            {
                var sp = new StackPanel();
                // Unlike input rows, no known states are replayed here, so new buttons start
                // unpressed; each press goes to DigitalOutputButton_Pressed.
                var skinnedButton = new SkinnedButton { Cursor = Cursors.Hand, IsToggable = true, UnpressedSkin = _deactivatedIcon, PressedSkin = _activatedIcon, ToolTip = Strings.InputDeactivated, Width = 32, Height = 32 };
                var digit = new TextBlock() { Text = (_outputButtons.Count + 1).ToString(CultureInfo.InvariantCulture), HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, -8, 0, 4) };
                sp.Children.Add(skinnedButton);
                sp.Children.Add(digit);
                skinnedButton.Pressed += DigitalOutputButton_Pressed;
                mainSp.Children.Add(sp);
                _outputButtons.Add(skinnedButton);
            }
            OutputsStackPanel.Children.Add(mainSp);
        }

        /// <summary>
        /// Fires every five seconds once a capabilities event has started the timer, polling the
        /// device for its output states.
        /// </summary>
        private void OnUpdateOutputsStatesTimer(object sender, EventArgs args)
        {
            _rtChannel.ExecCommand(new GetOutputsStatesCommand(), true);
        }

        /// <summary>
        /// The _disposed guard makes Dispose and the finalizer clean up once between them. The
        /// queue is detached and disposed only when Initialize has set _rtChannel.
        /// </summary>
        private void CleanUp()
        {
            if (!_disposed)
            {
                if (_rtChannel != null)
                {
                    _rtChannel.DetachEventQueue(_id);
                    _queue.Dispose();
                }
                _updateOutputsStatesTimer?.Stop();
            }
            _disposed = true;
        }

        private bool _disposed;
        public void Dispose()
        {
            CleanUp();
            // Cleanup is already done, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        private void ChangeInputState(int inputNumber, bool state)
        {
            // Port numbers are 1-based. A port with no icon yet, such as port 9 while only one row
            // exists, is ignored rather than treated as an error.
            int idx = inputNumber - 1;
            if (idx < 0 || idx >= _inputIcons.Count)
                return;
            var image = _inputIcons[idx];
            if (state)
            {
                image.Source = _activatedIcon;
                image.ToolTip = Strings.InputActivated;
            }
            else
            {
                image.Source = _deactivatedIcon;
                image.ToolTip = Strings.InputDeactivated;
            }
        }

        private void ChangeOutputState(int outputNumber, bool state)
        {
            int idx = outputNumber - 1;
            if (idx < 0 || idx >= _outputButtons.Count)
                return;
            var skinBtn = _outputButtons[idx];
            // The handler is detached while IsToggled is set, so showing the state the device
            // reported does not run DigitalOutputButton_Pressed and send it back as a new command.
            skinBtn.Pressed -= DigitalOutputButton_Pressed;
            skinBtn.IsToggled = state;
            skinBtn.Pressed += DigitalOutputButton_Pressed;
        }

        /// <summary>
        /// Must run before any button press or timer tick, as both use _rtChannel. Reuses the
        /// channel's camera service and command processor when present and creates them otherwise,
        /// then hands the digital outputs controller to the processor.
        /// </summary>
        public void Initialize(Gardalor.RealTimeFrameProviding.RealTimeCameraChannel channel, Gardalor.Config.SecChannel chDef)
        {
            _rtChannel = channel;
            if (_rtChannel.CameraService == null)
                _rtChannel.CameraService = CameraServiceFactory.GetInstance().ConstructCameraService(chDef);
            var dict = _rtChannel.CameraService.GetDigitalOutputsController();
            // The channel has a device-command processor only once a test view gave it one.
            var commandProcessor = _rtChannel.CommandProcessor as ServerCommandProcessor ?? new ServerCommandProcessor(_rtChannel);
            _rtChannel.CommandProcessor = commandProcessor;
            commandProcessor.IpDeviceCommandsService.SetDigitalOutputsController(dict);
            // The same new receiver is set on the channel and on the device command service.
            _rtChannel.EventReceiver = new ServerEventReceiver(Guid.NewGuid());
            commandProcessor.IpDeviceCommandsService.EventReceiver = _rtChannel.EventReceiver;
            _rtChannel.AttachEventQueue(_id, _queue);
            // Capabilities are requested only for device types flagged as supporting digital
            // outputs. A DigitalOutputsCapabilitiesEvent handled in NewEventCame is what starts
            // output polling.
            if ((CameraServiceFactory.GetInstance().DeviceTypes[chDef.DevTypeId].Capabilities & Gardalor.IpDevices.Registration.DevType_Capabilities.SupportsDigitalOutputs) != 0)
                _rtChannel.ExecCommand(new GetCapabilitiesDigitalOutputCommand(), true);
        }

        private void NewEventCame(object status)
        {
            // One event is handled per notification; an empty queue yields null and nothing
            // happens.
            var coreEvent = _queue.Dequeue();
            if (coreEvent == null)
                return;
            if (coreEvent.RawEvent is DeviceInputSignalLevelChangedEvent inputEvent)
            {
                // The full state set is cached for rows added later, while only the reported port
                // is repainted now.
                _inputsStates = coreEvent.ChannelState.GetInputStatesCopy();
                ChangeInputState(inputEvent.PortId, inputEvent.PortValue);
            }
            else if (coreEvent.RawEvent is DeviceOutputSignalLevelChangedEvent outputEvent)
            {
                // Output events stamped at or before the hold-off moment are dropped. After a
                // press at 12:00:00, an event stamped 12:00:03 is ignored, so stale reports do not
                // flip the button back.
                if (outputEvent.EventTime > _lastTimeOutputsStateTimerStarted)
                    ChangeOutputState(outputEvent.PortId, outputEvent.PortValue);
            }
            else if (coreEvent.RawEvent is DigitalOutputsCapabilitiesEvent doce && doce.Capabilities.OutputsStatesRequestSupported)
            {
                // Only devices that can report output states are polled: one request now, then one
                // at each timer tick. The timer is created once and restarted on later
                // capabilities events, and the hold-off moment moves five seconds ahead.
                _rtChannel.ExecCommand(new GetOutputsStatesCommand(), true);
                _lastTimeOutputsStateTimerStarted = DateTime.UtcNow.Add(_updateOutputsStatesTimerDelay);
                if (_updateOutputsStatesTimer == null)
                    _updateOutputsStatesTimer = new DispatcherTimer(_updateOutputsStatesTimerDelay, SDKCommon.DefaultPluginDispatcherPriority, OnUpdateOutputsStatesTimer, Application.Current.Dispatcher);
                _updateOutputsStatesTimer.Stop();
                _updateOutputsStatesTimer.Start();
            }
        }

        private void DigitalOutputButton_Pressed(object sender, EventArgs e)
        {
            var skinnedButton = (SkinnedButton)sender;
            skinnedButton.ToolTip = skinnedButton.IsToggled ? Strings.InputActivated : Strings.InputDeactivated;
            // Restarting the timer delays the next poll and pushes the hold-off five seconds past
            // now, so NewEventCame ignores older output events that would undo this press.
            if (_updateOutputsStatesTimer != null)
            {
                _updateOutputsStatesTimer.Stop();
                _lastTimeOutputsStateTimerStarted = DateTime.UtcNow.Add(_updateOutputsStatesTimerDelay);
                _updateOutputsStatesTimer.Start();
            }
            // The button's list position gives the 1-based output number. The tenth button (index
            // 9) sets output 10, sending 1 when toggled on and 0 when off.
            int outputNumber = _outputButtons.IndexOf(skinnedButton) + 1;
            int outputState = skinnedButton.IsToggled ? 1 : 0;
            var cmd = new SetDigitalOutputCommand(outputNumber, outputState);
            _rtChannel.ExecCommand(cmd, true);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window that hosts this control.
            GUIcommon.FindAncestor<Window>(this).Close();
        }

        private void AddInputs_Click(object sender, RoutedEventArgs e)
        {
            // Adds eight more inputs, or does nothing once five rows exist.
            AddRowWithInputs();
        }

        private void AddOutputs_Click(object sender, RoutedEventArgs e)
        {
            AddRowWithOutputs();
        }
    }
}
