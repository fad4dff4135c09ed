/*
 * Factory contract that creates a PTZ controller.
 */
using Gardalor.IpDevices.PTZ;

public interface IPtzControllerFactory
{
    IPtzController CreatePtzController();
}
