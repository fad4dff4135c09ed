/*
 * Creates an IPtzController instance.
 */
using Gardalor.IpDevices.PTZ;
public interface IPtzControllerFactory
{
	IPtzController CreatePtzController();
}
