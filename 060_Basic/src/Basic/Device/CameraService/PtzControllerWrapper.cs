/*
 * Exposes a PTZ controller through IPtzController on top of ControllerWrapperBase. The base class
 * selects the substream whose type implements IPtzControllerFactory and skips the alternative and
 * scenarios substreams. On connect it calls CreateController and then ControllerReinitialization,
 * and on stop or disconnect it calls CleanUp. Every IPtzController member forwards its arguments
 * unchanged to the held controller and returns that controller's result, with no checks or
 * conversion here.
 */
using System.Drawing;
using Gardalor.IpDevices.PTZ;

namespace Basic.Device.CameraService
{
    internal class PtzControllerWrapper : ControllerWrapperBase<IPtzControllerFactory>, IPtzController
    {
        /// <summary>
        /// Set by CreateController; until the base has initialized it, no member of this class can
        /// be used.
        /// </summary>
        IPtzController _controller;

        public PtzControllerWrapper(CameraServiceProvider cameraServiceProvider) : base(cameraServiceProvider)
        {
        }

        protected override void CreateController(IPtzControllerFactory controllerFactory)
        {
            // A new controller is obtained from the factory on each initialization, replacing the
            // one used before.
            _controller = controllerFactory.CreatePtzController();
        }

        protected override void ControllerReinitialization()
        {
           // Runs after CreateController in the base's initialization sequence.
           _controller.Reinitialization();
        }

        public override void CleanUp()
        {
            // Called through the base when the substream stops or disconnects; the controller
            // object itself stays in the field.
            _controller.CleanUp();
        }

        #region Члены IPtzController
        public PtzCapabilities GetCapabilities()
        {
            // Capabilities come directly from the current controller, so they may change after a
            // reconnect creates a new one.
            return _controller.GetCapabilities();
        }

        public string[] GetPresetsNames()
        {
          // The returned array is the wrapped controller's own result, not a copy made here.
          return _controller.GetPresetsNames();
        }

        public void SetPresetPosition(int presetIndex)
        {
            _controller.SetPresetPosition(presetIndex);
        }

        public void MoveToHome()
        {
            _controller.MoveToHome();
        }

        public void Stop()
        {
            _controller.Stop();
        }

        /// <summary>
        /// Step and continuous movement are separate calls on the wrapped controller; speeds pass
        /// through without range checks.
        /// </summary>
        public void StepMove(int panSpeed, int tiltSpeed)
        {
            _controller.StepMove(panSpeed, tiltSpeed);
        }

        public void ContiniousMove(int panSpeed, int tiltSpeed)
        {
            _controller.ContiniousMove(panSpeed, tiltSpeed);
        }

        /// <summary>
        /// Zoom steps and speeds are forwarded as given, and any limits are enforced only by the
        /// wrapped controller.
        /// </summary>
        public void StepZoomIn(int step)
        {
            _controller.StepZoomIn(step);
        }

        public void StepZoomOut(int step)
        {
            _controller.StepZoomOut(step);
        }

        public void ContiniousZoomIn(int speed)
        {
            _controller.ContiniousZoomIn(speed);
        }

        public void ContiniousZoomOut(int speed)
        {
            _controller.ContiniousZoomOut(speed);
        }

        public double GetMaxZoomFactor()
        {
            return _controller.GetMaxZoomFactor();
        }

        /// <summary>
        /// Zoom factor getters and SetZoomFactor forward directly, so the values are in whatever
        /// units the wrapped controller uses.
        /// </summary>
        public double GetCurrentZoomFactor()
        {
            return _controller.GetCurrentZoomFactor();
        }

        public void SetZoomFactor(double factor)
        {
            _controller.SetZoomFactor(factor);
        }

        public void ZoomTele()
        {
            _controller.ZoomTele();
        }

        public void ZoomWide()
        {
            _controller.ZoomWide();
        }

        /// <summary>
        /// The point and frame size go through unchanged; no coordinate mapping happens in this
        /// class.
        /// </summary>
        public void MoveTo(Point point, Size frameSize)
        {
            _controller.MoveTo(point, frameSize);
        }

        /// <summary>
        /// The rectangle and frame size are forwarded as given, like MoveTo.
        /// </summary>
        public void ShowRect(Rectangle rect, Size frameSize)
        {
            _controller.ShowRect(rect, frameSize);
        }

        /// <summary>
        /// The focus, iris and auxiliary members below follow the same one-line forwarding pattern.
        /// </summary>
        public void SetAutoFocus()
        {
            _controller.SetAutoFocus();
        }

        public void FocusFar(int step)
        {
            _controller.FocusFar(step);
        }

        public void FocusNear(int step)
        {
            _controller.FocusNear(step);
        }

        public void ContiniousFocusFar(int speed)
        {
            _controller.ContiniousFocusFar(speed);
        }

        public void ContiniousFocusNear(int speed)
        {
            _controller.ContiniousFocusNear(speed);
        }

        public void SetAutoIris()
        {
            _controller.SetAutoIris();
        }

        /// <summary>
        /// Iris steps are forwarded as given, with no validation here.
        /// </summary>
        public void IrisOpen(int step)
        {
            _controller.IrisOpen(step);
        }

        public void IrisClose(int step)
        {
            _controller.IrisClose(step);
        }

        public void ContiniousIrisOpen(int speed)
        {
            _controller.ContiniousIrisOpen(speed);
        }

        public void ContiniousIrisClose(int speed)
        {
            _controller.ContiniousIrisClose(speed);
        }

        public void TurnOnInfraredLight()
        {
            _controller.TurnOnInfraredLight();
        }

        public void TurnOffInfraredLight()
        {
            _controller.TurnOffInfraredLight();
        }

        public void TurnOnWiper()
        {
            _controller.TurnOnWiper();
        }

        public void TurnOffWiper()
        {
            _controller.TurnOffWiper();
        }

        /// <summary>
        /// Last forwarded member; the wrapper adds nothing beyond delegating to the controller.
        /// </summary>
        public void RunWasher()
        {
            _controller.RunWasher();
        }
        #endregion
    }
}
