using System;
using System.Collections.Generic;
using System.Drawing;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.PTZ;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Tour;
using Xunit;

namespace Backend.Tests.Configurator005md
{
    /// <summary>
    /// The motion and PTZ test's steering (MotionDetectionAndPtzTest sets the device's PTZ controller on the channel's
    /// ServerCommandProcessor; the viewer's keys, pointer and controller buttons send RawPtzCommands through it): the
    /// commands reach the device's controller, the signs giving the direction.
    /// </summary>
    public class PtzCommandsTests
    {
        [Fact]
        public void PtzCommandsReachTheDevicesControllerWithTheirDirection()
        {
            var channel = new RealTimeCameraChannel(false, false);
            var processor = new ServerCommandProcessor(channel);
            var device = new RecordingPtzController();
            processor.IpDeviceCommandsService.SetPtzController(device, new List<PtzTour>(), RotationModes.None, RotationModes.None);
            channel.CommandProcessor = processor;

            channel.CommandProcessor.ExecCommand(new RawStartMovePtzCommand(StreamTypes.Main, -4, 0), false);
            channel.CommandProcessor.ExecCommand(new RawStopPtzCommand(), false);
            channel.CommandProcessor.ExecCommand(new RawZoomPtzCommand(-1), false);
            channel.CommandProcessor.ExecCommand(new RawStartZoomPtzCommand(4), false);
            channel.CommandProcessor.ExecCommand(new RawMoveToPtzCommand(StreamTypes.Main, new System.Windows.Point(320, 240), new System.Windows.Size(640, 480)), false);
            channel.CommandProcessor.ExecCommand(new RawGoToPresetPtzCommand(3), false);

            Assert.Equal(new[] { "ContiniousMove -4 0", "Stop", "StepZoomOut 1", "ContiniousZoomIn 4", "MoveTo 320,240 640x480", "SetPresetPosition 3" }, device.Calls);
        }

        /// <summary>A PTZ camera's controller that notes what it is told.</summary>
        private sealed class RecordingPtzController : IPtzController
        {
            public List<string> Calls { get; } = new List<string>();

            private void Note(string call) => Calls.Add(call);

            public void Reinitialization() => Note("Reinitialization");
            public void CleanUp() => Note("CleanUp");
            public PtzCapabilities GetCapabilities() => null;
            public string[] GetPresetsNames() => new string[0];
            public void SetPresetPosition(int presetIndex) => Note("SetPresetPosition " + presetIndex);
            public void MoveToHome() => Note("MoveToHome");
            public void Stop() => Note("Stop");
            public void StepMove(int panSpeed, int tiltSpeed) => Note("StepMove " + panSpeed + " " + tiltSpeed);
            public void ContiniousMove(int panSpeed, int tiltSpeed) => Note("ContiniousMove " + panSpeed + " " + tiltSpeed);
            public void StepZoomIn(int step) => Note("StepZoomIn " + step);
            public void StepZoomOut(int step) => Note("StepZoomOut " + step);
            public void ContiniousZoomIn(int speed) => Note("ContiniousZoomIn " + speed);
            public void ContiniousZoomOut(int speed) => Note("ContiniousZoomOut " + speed);
            public double GetMaxZoomFactor() => 1;
            public double GetCurrentZoomFactor() => 1;
            public void SetZoomFactor(double factor) => Note("SetZoomFactor " + factor);
            public void ZoomTele() => Note("ZoomTele");
            public void ZoomWide() => Note("ZoomWide");
            public void MoveTo(Point point, Size frameSize) => Note("MoveTo " + point.X + "," + point.Y + " " + frameSize.Width + "x" + frameSize.Height);
            public void ShowRect(Rectangle rect, Size frameSize) => Note("ShowRect " + rect + " " + frameSize);
            public void SetAutoFocus() => Note("SetAutoFocus");
            public void FocusFar(int step) => Note("FocusFar " + step);
            public void FocusNear(int step) => Note("FocusNear " + step);
            public void ContiniousFocusFar(int speed) => Note("ContiniousFocusFar " + speed);
            public void ContiniousFocusNear(int speed) => Note("ContiniousFocusNear " + speed);
            public void SetAutoIris() => Note("SetAutoIris");
            public void IrisOpen(int step) => Note("IrisOpen " + step);
            public void IrisClose(int step) => Note("IrisClose " + step);
            public void ContiniousIrisOpen(int speed) => Note("ContiniousIrisOpen " + speed);
            public void ContiniousIrisClose(int speed) => Note("ContiniousIrisClose " + speed);
            public void TurnOnInfraredLight() => Note("TurnOnInfraredLight");
            public void TurnOffInfraredLight() => Note("TurnOffInfraredLight");
            public void TurnOnWiper() => Note("TurnOnWiper");
            public void TurnOffWiper() => Note("TurnOffWiper");
            public void RunWasher() => Note("RunWasher");
        }
    }
}
