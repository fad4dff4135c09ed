/*
 * Verificators classify a device as brand only, brand and model, or not defined, and they are
 * comparable so they can be ordered.
 */
namespace Gardalor.Discovery
{
    public interface IDeviceVerificator : System.IComparable<IDeviceVerificator>
    {
        VerificationType IdentifyDevice(DeviceInformation deviceInformation);
    }

    public enum VerificationType
    {
        OnlyBrand,
		BrandAndModel,
        NotDefined
	}
}
