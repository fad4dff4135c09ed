/*
 * Exposes a digital-outputs controller through IDigitalOutputsController. ControllerWrapperBase
 * picks the substream, calls CreateController and then ControllerReinitialization when the
 * substream connects, and calls CleanUp when it stops or disconnects. Every interface member here
 * only forwards to the held controller.
 */
using System.Collections.Generic;
using Gardalor.IpDevices.IO;

namespace Basic.Device.CameraService
{
    internal class DigitalOutputsControllerWrapper : ControllerWrapperBase<IDigitalOutputsControllerFactory>, IDigitalOutputsController
    {
        /// <summary>
        /// Assigned by CreateController, and it must be set before any forwarding member or CleanUp
        /// is called.
        /// </summary>
        IDigitalOutputsController _controller;

        public DigitalOutputsControllerWrapper(CameraServiceProvider cameraServiceProvider) : base(cameraServiceProvider)
        {
        }

        protected override void CreateController(IDigitalOutputsControllerFactory controllerFactory)
        {
            // The base passes the connected substream cast to the factory type; each successful
            // initialization replaces the previous controller.
            _controller = controllerFactory.CreateDigitalOutputsController();
        }

        protected override void ControllerReinitialization()
        {
            // Always called right after CreateController, so the fresh controller is set up before
            // use.
            _controller.Reinitialization();
        }

        public override void CleanUp()
        {
            _controller.CleanUp();
        }

        #region Члены IDigitalOutputsController

        public DigitalOutputsCapabilities GetCapabilities()
        {
            return _controller.GetCapabilities();
        }

        public void SetOutput(int portId, int value)
        {
            // Both SetOutput overloads pass their arguments through unchanged; port numbering and
            // value meaning belong to the wrapped controller.
            _controller.SetOutput(portId, value);
        }

        public void SetOutput(int portId, DigitalImpulse[] pulses)
        {
            _controller.SetOutput(portId, pulses);
        }

        public List<DigitalPort> GetOutputsStates()
        {
            return _controller.GetOutputsStates();
        }
        #endregion
    }
}
