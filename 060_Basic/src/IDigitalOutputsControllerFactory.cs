/*
 * Factory contract that creates a digital outputs controller.
 */
using Gardalor.IpDevices.IO;

public interface IDigitalOutputsControllerFactory
{
    IDigitalOutputsController CreateDigitalOutputsController();
}
