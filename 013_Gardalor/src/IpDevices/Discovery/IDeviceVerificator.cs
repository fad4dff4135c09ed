using System;

namespace Gardalor.IpDevices.Discovery
{
    public enum VerificationType
    {
        OnlyBrand,
        BrandAndModel,
        NotDefined,
        // The names that the configurator's discovery uses: a verified brand and model, a brand only, nothing found,
        // and the two results of the RTSP verificator (its request failed; it queued the device).
        Verified = BrandAndModel,
        NotVerified = OnlyBrand,
        NotDetected = NotDefined,
        RtspRequestFailed,
        QuequedRtspVerificator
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
