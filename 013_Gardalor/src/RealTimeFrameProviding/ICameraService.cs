namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>The program's camera services: its device registry, which makes a channel's camera service.</summary>
    public interface ICameraService
    {
    }
}

namespace Gardalor.IpDevices.Registration
{
    public partial class DeviceRegistry : Gardalor.RealTimeFrameProviding.ICameraService
    {
    }
}
