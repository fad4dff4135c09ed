using System;

namespace Gardalor.IpDevices.Discovery
{
    public enum VerificationType
    {
        OnlyBrand,
        BrandAndModel,
        NotDefined
    };

    /// <summary>
    /// Comparable, so verificators can be ordered before they try to identify a device.
    /// </summary>
    public interface IDeviceVerificator : IComparable<IDeviceVerificator>
    {
        /// <summary>
        /// NotDefined means the device was not recognized.
        /// </summary>
        VerificationType IdentifyDevice(DeviceInformation deviceInformation);
    }
}
